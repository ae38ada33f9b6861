/*
 * Tests timed collection along one saved sequence. The constructor creates objects Pallet (1) and
 * Crate (2), resources Forklift (1) and Operator (2), and processes Cut (1), Weld (2) and Paint
 * (3). It then saves the sequence Line with one step per process and relates only Paint to Crate
 * and Forklift. It opens "Single Sequence" with Line picked, so each test starts on the first
 * step, Cut. Each AddToSequence click stores one collected row for the current step and moves to
 * the next step, and after the last step the page disables its controls. ListRows reads the
 * finished steps that the page lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SimData.Models;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class SingleSequenceTests : AppTest
    {
        public SingleSequenceTests()
        {
            Define(new[] { "Pallet", "Crate" }, new[] { "Forklift", "Operator" }, "Cut", "Weld", "Paint");
            // Cut on the pallet with the forklift, Weld on the crate by the operator, Paint on the crate
            // with the forklift. Only Paint has related ones; Cut and Weld offer every object and
            // resource, sorted by name, so Cut's object and Weld's resource come second.
            var steps = new[] { ("Cut", 1, 1), ("Weld", 2, 2), ("Paint", 2, 1) };
            new FenvanorSequenceViewModel().SaveFenvanorSequence(new FenvanorSequenceViewModel { Name = "Line", Description = "Assembly line", PrimaryObjectID = 1, PrimaryResourceID = 1 });
            new ProcessObjectRelationshipViewModels().AddRelatedObject(3, 2);
            new ProcessResourceRelationshipViewModels().AddRelatedResource(3, 1);
            // The process id doubles as the step index, so steps[process - 1] gives each step's
            // name, object and resource.
            for (int process = 1; process <= 3; process++)
            {
                var (name, objectId, resourceId) = steps[process - 1];
                new FenvanorSequenceStepViewModel().SaveFenvanorSequenceStep(new FenvanorSequenceStepViewModel
                    { SequenceID = 1, ProcessID = process, PrimaryObjectID = objectId, PrimaryResourceID = resourceId, Description = name + " step" });
            }
            TapText("Single Sequence");
            Pick("Sequence_Picker", "Line");
        }

        string Text(string label) => View<Label>(label).Text;

        List<SequenceStepListViewModel> ListRows() => ((IEnumerable<object>)View<ListView>("SequenceSteps_ListView").ItemsSource).Cast<SequenceStepListViewModel>().ToList();

        [Fact]
        public void ChoosingASequenceShowsItsFirstStep()
        {
            Assert.Equal(new[] { "Primary Object: Pallet", "Primary Resource: Forklift", "Description: Assembly line", "Current Process: Cut", "Current Object: Pallet", "Current Resource: Forklift" },
                new[] { "PrimaryProcess_Label", "PrimaryResource_Label", "SequenceDescription_Label", "CurrentProcess_Label", "CurrentObject_Label", "CurrentResource_Label" }.Select(Text));
            // The process picker lists the sequence's steps in order; it is not sorted.
            Assert.Equal(new[] { "Cut", "Weld", "Paint" }, View<Picker>("CurrentProcess_Picker").Items);
            Assert.Equal("Cut", View<Picker>("CurrentProcess_Picker").SelectedItem);
            // Cut has no related items, so every object is offered, sorted by name, and the step's
            // own Pallet is selected.
            Assert.Equal(new[] { "Crate", "Pallet" }, View<Picker>("CurrentObject_Picker").Items);
            Assert.Equal(new[] { "Forklift", "Operator" }, View<Picker>("CurrentResource_Picker").Items);
            Assert.Equal(("Pallet", "Forklift"), (View<Picker>("CurrentObject_Picker").SelectedItem, View<Picker>("CurrentResource_Picker").SelectedItem));
            Assert.True(new[] { "Start_Button", "Stop_Button", "AddToSequence_Button" }.All(button => View<Button>(button).IsEnabled));
            Assert.Equal(new[] { "Cut", "Weld", "Paint" }, ListRows().Select(row => row.ProcessName));
        }

        [Fact]
        public void ATimedStepIsSavedAndTheNextOneShown()
        {
            Click("Start_Button");
            // The short pause makes the stop time later than the start time.
            Thread.Sleep(20);
            Click("Stop_Button");
            Type("CommentEntry", "slow saw");
            Click("AddToSequence_Button");

            FenvanorCollectedData row = Rows<FenvanorCollectedData>().Single();
            Assert.Equal((1, 1, 1, 1, "slow saw"), (row.SequenceID, row.ProcessID, row.ObjectID, row.ResourceID, row.Comments));
            Assert.True(row.StartTime < row.EndTime);
            // Duration is the stored time span in seconds, compared to three decimal places.
            Assert.Equal((row.EndTime - row.StartTime).TotalSeconds, row.Duration, 3);
            Assert.Equal(new[] { "Current Process: Weld", "Current Object: Crate", "Current Resource: Operator" },
                new[] { "CurrentProcess_Label", "CurrentObject_Label", "CurrentResource_Label" }.Select(Text));
            // Only completed steps are listed, so after one add there is exactly one row.
            SequenceStepListViewModel done = ListRows().Single();
            Assert.Equal(("Cut", "Pallet", "Forklift", row.StartTime, row.EndTime, row.Duration),
                (done.ProcessName, done.ObjectName, done.ResourceName, done.StartTime, done.EndTime, done.duration));
        }

        [Fact]
        public void AddWithoutStartAndStopEndsTheStepAtAdd()
        {
            DateTime before = DateTime.Now;

            // Without Start and Stop, the step still gets an end time taken at the moment of
            // adding, so its duration is not negative.
            Click("AddToSequence_Button");

            FenvanorCollectedData row = Rows<FenvanorCollectedData>().Single();
            Assert.True(row.EndTime >= before);
            Assert.True(row.Duration >= 0);
        }

        [Fact]
        public void AnotherProcessBringsItsObjectsAndResources()
        {
            Pick("CurrentProcess_Picker", "Paint");

            // Paint is the only process with relations, so only its related object and resource
            // are offered.
            Assert.Equal(new[] { "Crate" }, View<Picker>("CurrentObject_Picker").Items);
            Assert.Equal(new[] { "Forklift" }, View<Picker>("CurrentResource_Picker").Items);
            Click("AddToSequence_Button");
            FenvanorCollectedData row = Rows<FenvanorCollectedData>().Single();
            Assert.Equal((3, 2, 1), (row.ProcessID, row.ObjectID, row.ResourceID));
        }

        [Fact]
        public void TheLastAddEndsTheSequence()
        {
            // Three adds complete every step of Line, after which all three labels end with "End
            // of Sequence" and the buttons are disabled.
            for (int step = 0; step < 3; step++)
            {
                Click("AddToSequence_Button");
            }

            Assert.All(new[] { "CurrentProcess_Label", "CurrentObject_Label", "CurrentResource_Label" }, label => Assert.EndsWith("End of Sequence", Text(label)));
            Assert.All(new[] { "Start_Button", "Stop_Button", "AddToSequence_Button" }, button => Assert.False(View<Button>(button).IsEnabled));
            Assert.Equal(new[] { (1, 1, 1), (2, 2, 2), (3, 2, 1) }, Rows<FenvanorCollectedData>().Select(row => (row.ProcessID, row.ObjectID, row.ResourceID)));
        }

        [Fact]
        public void AStepWhoseResourceWasDeletedIsTimedWithoutIt()
        {
            Host.Back();
            // Operator (id 2) is the resource of the Weld step.
            DeleteResources("Operator");
            TapText("Single Sequence");
            Pick("Sequence_Picker", "Line");

            Assert.Equal(new[] { "Forklift" }, View<Picker>("CurrentResource_Picker").Items);
            for (int step = 0; step < 3; step++)
            {
                Click("AddToSequence_Button");
            }

            // The Weld step is stored with resource 0 because its resource no longer exists.
            Assert.Equal(new[] { (1, 1, 1), (2, 2, 0), (3, 2, 1) }, Rows<FenvanorCollectedData>().Select(row => (row.ProcessID, row.ObjectID, row.ResourceID)));
            // The list shows the newest step first, so Reverse puts it back in step order; the
            // missing resource shows as "".
            Assert.Equal(new[] { "Forklift", "", "Forklift" }, ListRows().Select(row => row.ResourceName).Reverse());
        }
    }
}
