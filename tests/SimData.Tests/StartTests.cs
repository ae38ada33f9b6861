/*
 * Checks what the app does at start-up and on the home page: the SQLite tables it creates, where
 * its database file lives, and that a navigation page rooted at MainPage is shown. It also checks
 * that each home tile opens its page without an alert, and that Multi Process with no processes
 * asks for one and then closes.
 */
using System.Linq;
using SimData.Models;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void StartCreatesTheTablesAndShowsTheHomePage()
        {
            // sqlite_master lists every table; the engine's own sqlite_ tables are filtered out
            // and the rest are sorted so the list can be compared.
            var tables = App.SimDataDB.Query<TableName>("SELECT name FROM sqlite_master WHERE type = 'table'").Select(t => t.name);
            Assert.Equal(new[] { "FenvanorCollectedData", "FenvanorMultipleSequence", "FenvanorObject", "FenvanorProcess", "FenvanorResource",
                "FenvanorSequence", "FenvanorSequenceStep", "ProcessObjectRelationship", "ProcessResourceRelationship" },
                tables.Where(name => !name.StartsWith("sqlite_")).OrderBy(name => name));
            Assert.StartsWith(Home, App.SimDataDB.DatabasePath);
            Assert.IsType<NavigationPage>(Application.Current.MainPage);
            Assert.IsType<MainPage>(Page);
        }

        [Theory]
        [InlineData("Manage Processes", typeof(ManageProcessPage))]
        [InlineData("Manage Objects", typeof(ManageObjectsPage))]
        [InlineData("Manage Resources", typeof(ManageResourcesPage))]
        [InlineData("Edit Sequences", typeof(ManageSequencesPage))]
        [InlineData("Single Sequence", typeof(SingleSequenceCollectionPage))]
        [InlineData("View Reports", typeof(ViewReportsPage))]
        [InlineData("Data Graph", typeof(GraphsPage))]
        public void EachHomeTileOpensItsPage(string tile, System.Type page)
        {
            TapText(tile);

            Assert.IsType(page, Page);
            Assert.Empty(Host.Alerts);
        }

        [Fact]
        public void MultiProcessWithNoProcessesAsksForOneAndCloses()
        {
            TapText("Multi Process");

            Assert.IsType<MultipleProcessCollectionPage>(Page);
            // Answering the prompt closes the page and returns to MainPage.
            Assert.Equal("Please add a process", Host.Answer(true));
            Assert.IsType<MainPage>(Page);
        }

        /// <summary>
        /// Receives the name column of the sqlite_master query; the lower-case property name
        /// matches that column.
        /// </summary>
        class TableName
        {
            public string name { get; set; }
        }
    }
}
