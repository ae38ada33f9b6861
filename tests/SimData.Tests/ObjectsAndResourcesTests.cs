/*
 * Drives the object and resource pages from the home page. Add presses the button named "Add" plus
 * the kind, types into the editors named after the kind, and taps save, leaving the resulting
 * alert for the caller to answer. The tests cover name validation, editing, deletion with its
 * confirmation and link clean-up, the hidden resource delete, the Return buttons, and the grid's
 * row count when a page appears again.
 */
using System.Linq;
using SimData.Models;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class ObjectsAndResourcesTests : AppTest
    {
        void Add(string kind, string name, string description)
        {
            Click("Add" + kind);
            Type(kind + "NamePanel", name);
            Type(kind + "DescriptionPanel", description);
            TapImage("save.png");
        }

        [Fact]
        public void AddedObjectsShowAsTilesInNameOrder()
        {
            TapText("Manage Objects");

            Add("Object", "Pallet", "Wooden pallet");
            // Each save ends in an alert naming the item, and answering it leaves the manage page
            // on screen rather than returning home.
            Assert.Equal("Pallet has been added", Host.Answer(true));
            Assert.IsType<ManageObjectsPage>(Page);
            Add("Object", "Crate", "Plastic crate");
            Assert.Equal("Crate has been added", Host.Answer(true));

            // Tiles are ordered by name, not by ID: Crate, saved second and so numbered 2, comes
            // before Pallet, numbered 1. Each tile shows the name, the ID and the description.
            Assert.Equal(new[] { new[] { "Crate", "2", "Plastic crate" }, new[] { "Pallet", "1", "Wooden pallet" } }, Tiles("objectGrid"));
        }

        [Theory]
        [InlineData("Object", "", "The object needs a name")]
        [InlineData("Object", "   ", "The object needs a name")]
        [InlineData("Object", "Pallet", "Pallet already exists")]
        [InlineData("Resource", "", "The resource needs a name")]
        [InlineData("Resource", "Pallet", "Pallet already exists")]
        public void AMissingOrTakenNameSavesNothing(string kind, string name, string message)
        {
            TapText("Manage " + kind + "s");
            Add(kind, "Pallet", "first");
            Host.Answer(true);

            // This is the second save of the kind, after Pallet. An empty or all-space name is
            // refused, and so is "Pallet", which is already taken within the same kind.
            Add(kind, name, "second");

            Assert.Equal(message, Host.Answer(true));
            // A resource named Pallet adds no object row, and an object adds no resource row, so
            // each kind keeps only its first item.
            Assert.Equal(kind == "Object" ? 1 : 0, Rows<FenvanorObject>().Count);
            Assert.Equal(kind == "Object" ? 0 : 1, Rows<FenvanorResource>().Count);
        }

        [Theory]
        [InlineData("Object", "objectGrid")]
        [InlineData("Resource", "resourceGrid")]
        public void EditingChangesTheDescriptionUnderTheSameName(string kind, string grid)
        {
            TapText("Manage " + kind + "s");
            Add(kind, "Forklift", "Yellow");
            Host.Answer(true);

            // Tapping a tile opens its edit page with both editors filled from the saved item.
            TapText("Forklift");
            Assert.Equal("Forklift", View<Editor>(kind + "NamePanel").Text);
            Assert.Equal("Yellow", View<Editor>(kind + "DescriptionPanel").Text);
            Type(kind + "DescriptionPanel", "Red");
            TapImage("save.png");

            Assert.Equal("Forklift has been updated", Host.Answer(true));
            Assert.Equal("Red", Tiles(grid).Single()[2]);
            // Single on the rows shows that the save updated the existing item instead of adding
            // another.
            Assert.Equal("Red", kind == "Object" ? Rows<FenvanorObject>().Single().Description : Rows<FenvanorResource>().Single().Description);
        }

        [Theory]
        [InlineData("Object")]
        [InlineData("Resource")]
        public void DeleteAsksAndOnlyYesDeletes(string kind)
        {
            TapText("Manage " + kind + "s");
            Add(kind, "Operator", "Day shift");
            Host.Answer(true);
            // Operator is 1 and Crate 2 of its kind; both are related to Cut, Operator to Weld too,
            // and nothing to Paint.
            Define(new[] { "Crate" }, new[] { "Crate" }, "Cut", "Weld", "Paint");
            // Links are made for both kinds whatever the page. For the other kind, where only
            // Crate exists as ID 1, this still makes three links.
            foreach (var (process, id) in new[] { (1, 1), (1, 2), (2, 1) })
            {
                new ProcessObjectRelationshipViewModels().AddRelatedObject(process, id);
                new ProcessResourceRelationshipViewModels().AddRelatedResource(process, id);
            }
            TapText("Operator");

            TapImage("delete.png");
            // No keeps the edit page on screen; the test then deletes for real.
            Host.Answer(false);
            Assert.IsNotType<MainPage>(Page);
            TapImage("delete.png");
            // A yes is followed by a second alert reporting the deletion, which the assertion
            // below answers.
            Host.Answer(true);

            Assert.Equal("Operator has been deleted", Host.Answer(true));
            Assert.Equal("Crate", Tiles(kind == "Object" ? "objectGrid" : "resourceGrid").Single()[0]);
            // Both tables now hold only Crate: Operator is gone from its kind, and the other kind
            // never had it.
            Assert.Equal("Crate", Rows<FenvanorObject>().Single().ObjectName);
            Assert.Equal("Crate", Rows<FenvanorResource>().Single().ResourceName);
            var objectLinks = Rows<ProcessObjectRelationship>().Select(link => (link.ProcessID, link.ObjectID));
            var resourceLinks = Rows<ProcessResourceRelationship>().Select(link => (link.ProcessID, link.ResourceID));
            // Of the deleted kind, only process 1's link to Crate (ID 2) is left, since the links
            // to ID 1 went with Operator. The other kind keeps all three links.
            Assert.Equal(new[] { (1, 2) }, kind == "Object" ? objectLinks : resourceLinks);
            Assert.Equal(3, (kind == "Object" ? resourceLinks : objectLinks).Count());
        }

        [Fact]
        public void ResourceDeleteIsHiddenOnceDataIsCollected()
        {
            TapText("Manage Resources");
            Add("Resource", "Forklift", "Yellow");
            Host.Answer(true);
            // A collected-data row naming resource 1, Forklift, counts as data collected for it.
            new FenvanorCollectedDataViewModel().SaveFenvanorCollectedData(new FenvanorCollectedDataViewModel { ResourceID = 1 });

            TapText("Forklift");

            // With that row in place, the edit page hides its delete image.
            Assert.False(View<Image>("DeleteSelectedResource").IsVisible);
        }

        [Theory]
        [InlineData("Manage Objects")]
        [InlineData("Manage Resources")]
        [InlineData("Manage Processes")]
        [InlineData("Edit Sequences")]
        public void ReturnOpensTheHomePage(string tile)
        {
            TapText(tile);

            // Return must go back to the existing home page: the navigation stack then holds the
            // home page alone, with no new one pushed on top.
            ClickText("Return");

            Assert.IsType<MainPage>(Page);
            Assert.Single(Page.Navigation.NavigationStack);
        }

        [Theory]
        [InlineData("Manage Objects", "objectGrid")]
        [InlineData("Manage Resources", "resourceGrid")]
        [InlineData("Manage Processes", "processGrid")]
        [InlineData("Edit Sequences", "sequenceGrid")]
        public void SixteenTilesKeepFourRowsWhenThePageAppearsAgain(string tile, string grid)
        {
            // Sixteen items of each kind, named T1 to T16, get IDs 1 to 16.
            string[] names = Enumerable.Range(1, 16).Select(n => "T" + n).ToArray();
            Define(names, names, names);
            foreach (string name in names)
            {
                // Each sequence names object 1 and resource 1, which Define has just saved as T1.
                new FenvanorSequenceViewModel().SaveFenvanorSequence(new FenvanorSequenceViewModel { Name = name, PrimaryObjectID = 1, PrimaryResourceID = 1 });
            }
            TapText(tile);

            // Opening T1's page and coming back makes the manage page appear a second time. Four
            // rows after that show that appearing again does not add rows to the grid.
            TapText("T1");
            Host.Back();

            Assert.Equal(4, View<Grid>(grid).RowDefinitions.Count);
        }
    }
}
