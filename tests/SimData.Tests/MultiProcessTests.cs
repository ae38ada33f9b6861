/*
 * Drives the multi-process timing page. Each test starts with object Pallet, resource Forklift,
 * and processes Cut and Weld, with only Cut related to Pallet and Forklift, and then opens the
 * page from home. AddTiles adds a Cut tile with both, then a Weld tile. Tapping a tile's process
 * name starts a timing, and tapping it again ends the timing and saves a collected-data row; Time
 * does both. The tests also cover delete mode, Clear All, adding a process definition and clearing
 * data from the home page.
 */
using System.Linq;
using System.Threading;
using SimData.Models;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class MultiProcessTests : AppTest
    {
        public MultiProcessTests()
        {
            Define(new[] { "Pallet" }, new[] { "Forklift" }, "Cut", "Weld");
            // Both relate process 1 (Cut, the first process saved) to object 1 and resource 1, so
            // Cut's pickers offer Pallet and Forklift.
            new ProcessObjectRelationshipViewModels().AddRelatedObject(1, 1);
            new ProcessResourceRelationshipViewModels().AddRelatedResource(1, 1);
            TapText("Multi Process");
        }

        void AddTiles()
        {
            Pick("Process_Picker", "Cut");
            Pick("Object_Picker", "Pallet");
            Pick("Resource_Picker", "Forklift");
            Click("AddProcess_Button");
            // The Weld tile is added without picking an object or resource again, and the tests
            // expect its second text to be empty.
            Pick("Process_Picker", "Weld");
            Click("AddProcess_Button");
        }

        /// <summary>
        /// Single makes the lookup fail when no tile has a direct label with this text, or when
        /// more than one does.
        /// </summary>
        Grid Tile(string process) => View<Grid>("fenvanorProcessGrid").Children.Cast<Grid>().Single(tile => tile.Children.OfType<Label>().Any(label => label.Text == process));

        /// <summary>
        /// A tile holds one inner grid whose background marks its timing: the tests expect green
        /// once a timing has started and red once it has ended.
        /// </summary>
        Color Timing(string process) => Tile(process).Children.OfType<Grid>().Single().BackgroundColor;

        /// <summary>
        /// The pause keeps the two taps apart in time, so the saved end time is later than the
        /// start, which EachTimedRunOfATileIsSaved asserts.
        /// </summary>
        void Time(string process)
        {
            TapText(process);
            Thread.Sleep(5);
            TapText(process);
        }

        [Fact]
        public void AddedTilesGoFirstWithTheirObjectAndResource()
        {
            Assert.Equal(new[] { "-Click to Add-", "Cut", "Weld" }, View<Picker>("Process_Picker").Items);
            Pick("Process_Picker", "Cut");
            Assert.Equal(new[] { "None", "Pallet" }, View<Picker>("Object_Picker").Items);
            Assert.Equal(new[] { "None", "Forklift" }, View<Picker>("Resource_Picker").Items);

            AddTiles();

            // Weld, added last, is listed first. The Cut tile's second text joins its object and
            // resource with a comma. The last two texts are the start and end slots, and only the
            // first is filled before timing.
            Assert.Equal(new[] { new[] { "Weld", "", "Tap to Start", "" }, new[] { "Cut", "Pallet,Forklift", "Tap to Start", "" } }, Tiles("fenvanorProcessGrid"));
            Assert.Equal(Color.Blue, Tile("Cut").BackgroundColor);
        }

        [Fact]
        public void AddingWithoutAProcessAsksForOne()
        {
            Click("AddProcess_Button");

            Assert.Equal("Please Select a Process", Host.Answer(true));
            Assert.Empty(Tiles("fenvanorProcessGrid"));
        }

        [Fact]
        public void EachTimedRunOfATileIsSaved()
        {
            AddTiles();

            TapText("Cut");
            Assert.Equal(Color.Green, Timing("Cut"));
            // Index 1 is the Cut tile, since Weld is at 0; its third text now starts with "Start:
            // ", and after the next tap its fourth starts with "End: ".
            Assert.StartsWith("Start: ", Tiles("fenvanorProcessGrid")[1][2]);
            Thread.Sleep(5);
            TapText("Cut");
            Assert.Equal(Color.Red, Timing("Cut"));
            Assert.StartsWith("End: ", Tiles("fenvanorProcessGrid")[1][3]);
            Time("Cut");

            // The manual start and end give one row and the run through Time gives the second.
            Assert.Equal(2, Rows<FenvanorCollectedData>().Count);
            Assert.All(Rows<FenvanorCollectedData>(), row =>
            {
                // No sequence is picked on this page, and every row records 0 as its sequence.
                Assert.Equal((1, 1, 1, 0), (row.ProcessID, row.ObjectID, row.ResourceID, row.SequenceID));
                Assert.True(row.StartTime < row.EndTime);
                // Duration is compared with end minus start in seconds to three decimal places; a
                // 5 ms run, for example, must record about 0.005.
                Assert.Equal((row.EndTime - row.StartTime).TotalSeconds, row.Duration, 3);
            });
            Assert.Equal(new[] { "Weld", "", "Tap to Start", "" }, Tiles("fenvanorProcessGrid")[0]);
        }

        [Fact]
        public void TilesAndTheirTimesStayWhenThePageIsOpenedAgain()
        {
            AddTiles();
            Time("Cut");
            var tiles = Tiles("fenvanorProcessGrid");

            // Back returns home. The tiles, times included, match after the page is opened again
            // because the tile lists are static; AppTest clears them before each test.
            Host.Back();
            TapText("Multi Process");

            Assert.Equal(tiles, Tiles("fenvanorProcessGrid"));
        }

        [Fact]
        public void DeleteModeDeletesATappedTileAndDoneReturnsToTiming()
        {
            AddTiles();

            Click("DeleteProcess_Button");
            // In delete mode the tiles turn yellow, the first tile's texts include "Tap to
            // Delete", the definition and clear buttons show "Done" and "Clear All", and the add
            // and delete buttons are disabled.
            Assert.Equal(Color.Yellow, Tile("Cut").BackgroundColor);
            Assert.Contains("Tap to Delete", Tiles("fenvanorProcessGrid")[0]);
            Assert.Equal(("Done", "Clear All"), (View<Button>("DeleteProcessDef").Text, View<Button>("ClearProcesses").Text));
            Assert.False(View<Button>("AddProcess_Button").IsEnabled || View<Button>("DeleteProcess_Button").IsEnabled);
            TapText("Cut");
            // Yes deletes the Cut tile. Done then leaves delete mode, which the later timing of
            // Weld proves by saving a row.
            Host.Answer(true);
            Click("DeleteProcessDef");
            Time("Weld");

            Assert.Equal("Weld", Tiles("fenvanorProcessGrid").Single()[0]);
            Assert.Equal(Color.Red, Timing("Weld"));
            // 2 is Weld's ID, since it was the second process Define saved.
            Assert.Equal(2, Rows<FenvanorCollectedData>().Single().ProcessID);
        }

        [Fact]
        public void ClearAllEmptiesTheGridAndEndsDeleteMode()
        {
            AddTiles();
            Click("DeleteProcess_Button");

            Click("ClearProcesses");
            Host.Answer(true);

            Assert.Empty(Tiles("fenvanorProcessGrid"));
            // Leaving delete mode through Clear All blanks the clear button's text and enables
            // adding again.
            Assert.Equal("", View<Button>("ClearProcesses").Text);
            Assert.True(View<Button>("AddProcess_Button").IsEnabled);
        }

        [Fact]
        public void ANewProcessJoinsThePicker()
        {
            // Opens process editing from the timing page. After the save alert is answered, the
            // host shows the timing page again, with Paint among the picker's items.
            Click("AddProcessDef");
            Assert.IsType<EditProcessPropertiesPage>(Page);
            Type("ProcessNamePanel", "Paint");
            TapImage("save.png");
            Host.Answer(true);

            Assert.IsType<MultipleProcessCollectionPage>(Page);
            Assert.Contains("Paint", View<Picker>("Process_Picker").Items);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, false)]
        public void ClearDataClearsWhatIsConfirmed(bool clearData, bool clearDefinitions)
        {
            AddTiles();
            Time("Cut");
            // Clear Data is on the home page, so the test goes back first.
            Host.Back();

            Click("ClearData");
            // The first alert asks about collected data. The test answers the second alert, about
            // definitions, only after a yes, so declining the first must keep the definitions.
            Host.Answer(clearData);
            if (clearData)
            {
                Host.Answer(clearDefinitions);
            }

            Assert.Equal(clearData, !Rows<FenvanorCollectedData>().Any());
            // Clearing data also empties the static tile view models, not only the table rows.
            Assert.Equal(clearData, !MultipleProcessCollectionPage.ProcessesGridVM.Any());
            Assert.Equal(clearDefinitions, !Rows<FenvanorProcess>().Any() && !Rows<FenvanorObject>().Any() && !Rows<FenvanorResource>().Any());
        }
    }
}
