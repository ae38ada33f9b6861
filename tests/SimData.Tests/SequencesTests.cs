/*
 * Covers the sequence editor and its steps page. The constructor defines objects Pallet (1) and
 * Crate (2), resources Forklift (1) and Operator (2), and processes Weld (1) and Cut (2). It then
 * relates Crate and Operator to Cut only and opens "Edit Sequences". AddSequence saves a complete
 * sequence using Pallet and Forklift and answers its alert itself, and OpenSteps adds "Line" and
 * goes on to its steps page. The tests check the tiles and stored rows, and how each step's object
 * and resource pickers follow the chosen process.
 */
using System.Linq;
using SimData.Models;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class SequencesTests : AppTest
    {
        public SequencesTests()
        {
            Define(new[] { "Pallet", "Crate" }, new[] { "Forklift", "Operator" }, "Weld", "Cut");
            // Cut (process 2) now offers only Crate and Operator, while Weld, which has no
            // relations, offers every object and resource.
            new ProcessObjectRelationshipViewModels().AddRelatedObject(2, 2);
            new ProcessResourceRelationshipViewModels().AddRelatedResource(2, 2);
            TapText("Edit Sequences");
        }

        void AddSequence(string name)
        {
            Click("AddSequence");
            Type("SequenceNamePanel", name);
            Type("SequenceDescriptionPanel", "Assembly line");
            Pick("ObjectsPicker", "Pallet");
            Pick("ResourcesPicker", "Forklift");
            ClickText("Save");
            Host.Answer(true);
        }

        void OpenSteps()
        {
            AddSequence("Line");
            TapText("Line");
            // This button opens the steps page of the sequence that is open for editing.
            Click("UpdateSequenceButton_Copy");
        }

        [Fact]
        public void AddedSequenceShowsAsATile()
        {
            Click("AddSequence");
            // A sequence that is still being added can't be deleted and has no steps yet.
            Assert.False(View<Button>("DeleteSelectedSequence").IsEnabled);
            Assert.False(View<Button>("UpdateSequenceButton_Copy").IsEnabled);
            Host.Back();

            AddSequence("Line");

            Assert.Equal("Line has been added", Host.Alerts.Last().Message);
            Assert.Equal(new[] { new[] { "Line", "Assembly line" } }, Tiles("sequenceGrid"));
            FenvanorSequence row = Rows<FenvanorSequence>().Single();
            // Pallet and Forklift are both id 1.
            Assert.Equal((1, 1), (row.PrimaryObjectID, row.PrimaryResourceID));
        }

        [Fact]
        public void AnIncompleteDefinitionIsNotSaved()
        {
            Click("AddSequence");
            Type("SequenceNamePanel", "Line");
            // Only a name is given, with no object or resource, so the save is refused.
            ClickText("Save");

            Assert.Equal("Sequence not saved because the definition is incomplete", Host.Answer(true));
            Assert.Equal("Save Unsuccessful", Host.Alerts.Last().Title);
            Assert.Empty(Rows<FenvanorSequence>());
        }

        [Fact]
        public void EditingShowsAndSavesTheDefinition()
        {
            AddSequence("Line");

            TapText("Line");
            Assert.Equal("Assembly line", View<Entry>("SequenceDescriptionPanel").Text);
            Assert.Equal("Pallet", View<Picker>("ObjectsPicker").SelectedItem);
            Assert.Equal("Forklift", View<Picker>("ResourcesPicker").SelectedItem);
            Type("SequenceNamePanel", "Line 2");
            Pick("ObjectsPicker", "Crate");
            Pick("ResourcesPicker", "Operator");
            ClickText("Save");
            Host.Answer(true);

            FenvanorSequence row = Rows<FenvanorSequence>().Single();
            // The rename and both picker changes are stored on the same row: Crate and Operator
            // are both id 2.
            Assert.Equal(("Line 2", 2, 2), (row.SequenceName, row.PrimaryObjectID, row.PrimaryResourceID));
        }

        [Fact]
        public void DeletingRemovesTileAndRowUntilDataIsCollected()
        {
            AddSequence("Line");
            AddSequence("Spare");

            TapText("Line");
            Click("DeleteSelectedSequence");
            Host.Answer(true);
            Assert.Equal("Line has been deleted", Host.Answer(true));
            Assert.Equal("Spare", Tiles("sequenceGrid").Single()[0]);
            Assert.Equal("Spare", Rows<FenvanorSequence>().Single().SequenceName);

            // Once any collected-data row exists, even one saved from a blank view model, Spare's
            // delete button is disabled.
            new FenvanorCollectedDataViewModel().SaveFenvanorCollectedData(new FenvanorCollectedDataViewModel());
            TapText("Spare");
            Assert.False(View<Button>("DeleteSelectedSequence").IsEnabled);
        }

        [Fact]
        public void StepsTakeTheRelatedObjectsAndResourcesOfTheirProcess()
        {
            OpenSteps();
            Assert.Equal(new[] { "Sequence Name: Line", "Primary Resource: Forklift", "Primary Object: Pallet", "Description: Assembly line" },
                new[] { "SequenceName_Label", "Resource_Label", "Object_Label", "Description_Label" }.Select(label => View<Label>(label).Text));

            Pick("ProcessPicker", "Cut");
            // Cut's related items are the only choices.
            Assert.Equal(new[] { "Crate" }, View<Picker>("ObjectsPicker").Items);
            Assert.Equal(new[] { "Operator" }, View<Picker>("ResourcePicker").Items);
            Type("StepDescriptionBox", "first cut");
            TapImage("add.png");
            Pick("ProcessPicker", "Weld");
            // Weld has no relations, so every object is listed, sorted by name, with the first one
            // selected.
            Assert.Equal(new[] { "Crate", "Pallet" }, View<Picker>("ObjectsPicker").Items);
            Assert.Equal("Crate", View<Picker>("ObjectsPicker").SelectedItem);
            TapImage("add.png");

            // The Weld step takes Crate and Forklift, the first entries of its unfiltered pickers.
            Assert.Equal(new[] { new[] { "Cut", "Crate", "Operator" }, new[] { "Weld", "Crate", "Forklift" } }, Tiles("StepTable"));
            FenvanorSequenceStep first = Rows<FenvanorSequenceStep>().First();
            // Sequence 1 is Line, process 2 is Cut, and the description comes from the text box.
            Assert.Equal((1, 2, "first cut"), (first.SequenceID, first.ProcessID, first.Description));
        }

        [Fact]
        public void AStepAddedAtOnceTakesTheFirstProcess()
        {
            OpenSteps();

            // Without any picking, the step uses the first listed process, Cut, together with its
            // only related object and resource, so every id is 2.
            TapImage("add.png");

            FenvanorSequenceStep step = Rows<FenvanorSequenceStep>().Single();
            Assert.Equal((2, 2, 2), (step.ProcessID, step.PrimaryObjectID, step.PrimaryResourceID));
            Assert.Equal(new[] { new[] { "Cut", "Crate", "Operator" } }, Tiles("StepTable"));
            // Brings the total to seven steps, which the StepTable grid lays out in two rows.
            for (int added = 2; added <= 7; added++)
            {
                TapImage("add.png");
            }
            Assert.Equal(2, View<Grid>("StepTable").RowDefinitions.Count);
        }

        [Fact]
        public void AStepOfADeletedResourceStillShowsAndNoStepIsAddedWithoutOne()
        {
            OpenSteps();
            TapImage("add.png");
            // Three Backs return to the home page so the resources can be deleted and the editor
            // reopened.
            Host.Back();
            Host.Back();
            Host.Back();
            DeleteResources("Forklift", "Operator");
            TapText("Edit Sequences");
            TapText("Line");
            Click("UpdateSequenceButton_Copy");

            // The saved step still shows, with a null resource column, because its resource no
            // longer exists.
            Assert.Equal(new[] { new[] { "Cut", "Crate", null } }, Tiles("StepTable"));
            Assert.Empty(View<Picker>("ResourcePicker").Items);
            // With no resource to choose, add stores nothing.
            TapImage("add.png");
            Assert.Single(Rows<FenvanorSequenceStep>());
        }

        [Fact]
        public void DeletingATappedStepRemovesOnlyIt()
        {
            OpenSteps();
            TapImage("add.png");
            Pick("ProcessPicker", "Weld");
            TapImage("add.png");

            // Nothing is selected yet, so this delete removes no step.
            TapImage("delete.png");
            Assert.Equal(2, Rows<FenvanorSequenceStep>().Count);
            // Tapping the Cut step selects it; the first delete removes it, and the second finds
            // no selection and leaves Weld (process 1).
            TapText("Cut");
            TapImage("delete.png");
            TapImage("delete.png");

            Assert.Equal(1, Rows<FenvanorSequenceStep>().Single().ProcessID);
            Assert.Equal(new[] { new[] { "Weld", "Crate", "Forklift" } }, Tiles("StepTable"));
        }

        [Fact]
        public void TheStepsPageReturnsHome()
        {
            OpenSteps();

            Click("ReturnToMain");

            Assert.IsType<MainPage>(Page);
            // Returning home leaves MainPage alone on the navigation stack instead of pushing
            // another copy.
            Assert.Single(Page.Navigation.NavigationStack);
        }
    }
}
