/*
 * Starts the app on MainPage inside a NavigationPage. OnStart then opens a SQLite connection
 * through a platform ISQLite service and creates one table per model type. The connection, a
 * needs-saving flag and the current file name are kept in static fields shared across the app.
 */
using Xamarin.Forms;
using SimData;
using SimData.Models;

namespace SimData
{
    public class App : Application
    {
        /// <summary>
        /// Null until OnStart has run.
        /// </summary>
        public static SQLite.SQLiteConnection SimDataDB;

        public static bool bDataNeedsToBeSaved = false;
        public static string CurrentFileName = string.Empty;

        public App()
        {
            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {
            // Needs a platform ISQLite implementation registered with DependencyService.
            SimDataDB = DependencyService.Get<ISQLite>().GetConnection();
            SimDataDB.CreateTable<FenvanorObject>();
            SimDataDB.CreateTable<FenvanorProcess>();
            SimDataDB.CreateTable<FenvanorResource>();
            SimDataDB.CreateTable<FenvanorSequence>();
            SimDataDB.CreateTable<FenvanorMultipleSequence>();
            SimDataDB.CreateTable<FenvanorSequenceStep>();
            SimDataDB.CreateTable<FenvanorCollectedData>();
            SimDataDB.CreateTable<ProcessObjectRelationship>();
            SimDataDB.CreateTable<ProcessResourceRelationship>();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        
    }
}
