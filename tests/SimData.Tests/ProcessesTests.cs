/*
 * Exercises the process screens end to end through the AppTest helpers and checks both what the
 * pages show and the rows stored in the database. Almost every test opens "Manage Processes" and
 * adds processes with AddProcess. Each save raises an alert that the test answers with Host.Answer
 * before doing anything else, often asserting the message that call returns. Later tests build on
 * these steps to cover validation, editing, relating objects or resources, two ways of deleting,
 * and how deleting a process affects the Multi Process timing tiles.
 */
using System.Linq;
using SimData.Models;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class ProcessesTests : AppTest
    {
        /// <summary>
        /// Fills both entry panels and saves through the save.png image, but leaves the resulting
        /// alert unanswered, so every caller follows it with Host.Answer.
        /// </summary>
        void AddProcess(string name, string description)
        {
            Click("AddProcess");
            Type("ProcessNamePanel", name);
            Type("ProcessDescriptionPanel", description);
            TapImage("save.png");
        }

        [Fact]
        public void AddedProcessesShowAsBlueTiles()
        {
            TapText("Manage Processes");
            Click("AddProcess");
            Assert.False(View<Picker>("RelatedObject_Picker").IsVisible);
            Assert.False(View<Image>("DeleteSelectedProcess").IsVisible);
            Host.Back();

            AddProcess("Cut", "Saw to length");
            Assert.Equal("Cut has been added", Host.Answer(true));
            AddProcess("Weld", "Join");
            Host.Answer(true);

            // Each tile reads as name, id and description; ids follow the order of adding, so Cut
            // gets 1 and Weld gets 2.
            Assert.Equal(new[] { new[] { "Cut", "1", "Saw to length" }, new[] { "Weld", "2", "Join" } }, Tiles("processGrid"));
            Assert.Equal(Color.Blue, View<Grid>("processGrid").Children[0].BackgroundColor);
        }

        [Theory]
        [InlineData("", "The process needs a name")]
        [InlineData("Cut", "Cut already exists")]
        public void AMissingOrTakenNameSavesNothing(string name, string message)
        {
            TapText("Manage Processes");
            AddProcess("Cut", "Saw to length");
            Host.Answer(true);

            // Both cases run after Cut exists: "" fails the name check and "Cut" collides with the
            // stored name, and either way the row count stays at one.
            AddProcess(name, "again");

            Assert.Equal(message, Host.Answer(true));
            Assert.Single(Rows<FenvanorProcess>());
        }

        [Fact]
        public void EditingKeepsTheNameAndChangesTheDescription()
        {
            TapText("Manage Processes");
            AddProcess("Cut", "Saw to length");
            Host.Answer(true);

            TapText("Cut");
            Assert.True(View<Picker>("RelatedObject_Picker").IsVisible);
            Type("ProcessDescriptionPanel", "Laser");
            TapImage("save.png");

            Assert.Equal("Cut has been updated", Host.Answer(true));
            Assert.Equal("Laser", Rows<FenvanorProcess>().Single().Description);
        }

        [Theory]
        [InlineData("Object")]
        [InlineData("Resource")]
        public void RelatingAddsOnceAndRemoves(string kind)
        {
            // Pallet is defined as both an object and a resource so the same test body works for
            // either kind.
            Define(new[] { "Pallet" }, new[] { "Pallet" });
            // A link of Cut to an object that no longer exists is dropped when Cut is opened.
            new ProcessObjectRelationshipViewModels().AddRelatedObject(1, 9);
            TapText("Manage Processes");
            AddProcess("Cut", "Saw to length");
            Host.Answer(true);
            TapText("Cut");
            // Opening Cut has already dropped the stale link to object 9 that was stored before
            // the page loaded.
            Assert.Empty(Rows<ProcessObjectRelationship>());
            // Counts stored links in the table that matches kind, so the assertions below read the
            // right table for both cases.
            int Links() => kind == "Object" ? Rows<ProcessObjectRelationship>().Count : Rows<ProcessResourceRelationship>().Count;

            Pick("Related" + kind + "_Picker", "Pallet");
            Host.Tap(View<Image>("Add" + kind + "Relationship_Button"));
            Assert.Equal("Pallet has been added as a relationship", Host.Answer(true));
            Assert.Equal(new[] { "Pallet" }, View<Picker>("Related" + kind + "s_ListView").Items);
            Assert.Equal(1, Links());
            // Tapping add again with the same item picked is refused with a message instead of
            // storing a second link.
            Host.Tap(View<Image>("Add" + kind + "Relationship_Button"));
            Assert.Equal("Pallet is already related to this process", Host.Answer(true));

            Pick("Related" + kind + "s_ListView", "Pallet");
            Host.Tap(View<Image>("Delete" + kind + "Relationship_Button"));

            Assert.Equal("Pallet has been removed from the relationship", Host.Answer(true));
            Assert.Equal(0, Links());
            Assert.Empty(View<Picker>("Related" + kind + "s_ListView").Items);
        }

        [Fact]
        public void DeletingFromTheEditPageRemovesTileAndRow()
        {
            TapText("Manage Processes");
            AddProcess("Cut", "Saw to length");
            Host.Answer(true);
            TapText("Cut");

            // The first Answer confirms the delete prompt; the second returns the message shown
            // after the row is gone.
            TapImage("delete.png");
            Host.Answer(true);

            Assert.Equal("Cut has been deleted", Host.Answer(true));
            Assert.IsType<ManageProcessPage>(Page);
            Assert.Empty(Tiles("processGrid"));
            Assert.Empty(Rows<FenvanorProcess>());
        }

        [Fact]
        public void DeleteModeDeletesTappedTilesUntilNoneAreLeft()
        {
            TapText("Manage Processes");
            AddProcess("Cut", "Saw to length");
            Host.Answer(true);
            AddProcess("Weld", "Join");
            Host.Answer(true);

            // Pressing Delete switches the grid into delete mode: tiles turn yellow and the add
            // button loses its text and stops opening the add page.
            ClickText("Delete");
            Assert.Equal(Color.Yellow, View<Grid>("processGrid").Children[0].BackgroundColor);
            Assert.Equal("", View<Button>("AddProcess").Text);
            Click("AddProcess");
            Assert.IsType<ManageProcessPage>(Page);
            TapText("Cut");
            // In delete mode a tapped tile asks for confirmation by name instead of opening the
            // edit page.
            Assert.Equal("Delete Cut", Host.Alerts.Last().Message);
            Host.Answer(true);
            Assert.Equal("Cut has been deleted", Host.Answer(true));
            Assert.Equal("Weld", Tiles("processGrid").Single()[0]);
            TapText("Weld");
            Host.Answer(true);
            Host.Answer(true);

            // Deleting the last tile ends delete mode on its own, so the button's label and its
            // navigation to the add page come back.
            Assert.Empty(Rows<FenvanorProcess>());
            Assert.Equal("Add Process", View<Button>("AddProcess").Text);
            Click("AddProcess");
            Assert.IsType<EditProcessPropertiesPage>(Page);
        }

        [Fact]
        public void PressingDeleteAgainEndsDeleteMode()
        {
            TapText("Manage Processes");
            AddProcess("Cut", "Saw to length");
            Host.Answer(true);

            // Delete acts as a toggle, so the second press restores blue tiles and normal
            // tap-to-edit.
            ClickText("Delete");
            ClickText("Delete");

            Assert.Equal(Color.Blue, View<Grid>("processGrid").Children[0].BackgroundColor);
            TapText("Cut");
            Assert.IsType<EditProcessPropertiesPage>(Page);
        }

        [Fact]
        public void DeletingAProcessRemovesAllItsTimingTiles()
        {
            // No objects or resources are defined, only Cut (id 1) and Weld (id 2).
            Define(new string[0], new string[0], "Cut", "Weld");
            TapText("Multi Process");
            // Adds three timing tiles, with Cut added twice, so the test can check that every tile
            // of a deleted process is removed.
            foreach (string process in new[] { "Weld", "Cut", "Cut" })
            {
                Pick("Process_Picker", process);
                Click("AddProcess_Button");
            }
            Host.Back();
            TapText("Manage Processes");
            ClickText("Delete");
            TapText("Cut");
            Host.Answer(true);
            Host.Answer(true);
            Host.Back();

            TapText("Multi Process");
            // Both Cut tiles are gone and only Weld is left.
            Assert.Equal("Weld", Tiles("fenvanorProcessGrid").Single()[0]);
            // Tapping the Weld tile twice starts and then ends its timing, which stores one
            // collected row for process 2 and puts an "End:" entry on the tile.
            TapText("Weld");
            TapText("Weld");

            Assert.Equal(2, Rows<FenvanorCollectedData>().Single().ProcessID);
            Assert.StartsWith("End:", Tiles("fenvanorProcessGrid").Single().Last());
        }
    }
}
