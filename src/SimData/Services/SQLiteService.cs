using System;
using System.IO;
using SQLite;
using SimData.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteService))]
namespace SimData.Services
{
  /// <summary>
  /// Opens the app's database file in the user's personal folder.
  /// </summary>
  public class SQLiteService : ISQLite
  {
     public SQLiteConnection GetConnection()
     {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "SimData.db3");
        return new SQLiteConnection(path);
     }
  }
}
