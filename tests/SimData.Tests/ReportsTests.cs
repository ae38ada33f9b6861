/*
 * Tests the report and graph pages against a fixed data set that the constructor builds directly
 * through the view models. The data has two objects, one resource, processes Cut and Weld, a
 * sequence named Line, and four timed rows with durations of 2, 4, 9 and 5 seconds. With no filter
 * these give min 2, max 9, average 5 and a count of 4. Report flattens the list shown after
 * Generate into space-joined strings, and Labels reads label texts, so each test can compare whole
 * screens in one assertion. The export tests also check the CSV file at csvFile, and they check
 * that nothing is written when no name is given or permission is refused.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SimData.Tests
{
    public class ReportsTests : AppTest
    {
        /// <summary>
        /// Full path the export is expected to write when the user names the file week1.
        /// </summary>
        readonly string csvFile;

        public ReportsTests()
        {
            Define(new[] { "Pallet", "Crate" }, new[] { "Forklift" }, "Cut", "Weld");
            // Line is the first sequence, so it gets id 1; rows saved with sequence 0 show "*" in
            // the report and in the CSV instead of a sequence name.
            new FenvanorSequenceViewModel().SaveFenvanorSequence(new FenvanorSequenceViewModel { Name = "Line", PrimaryObjectID = 1, PrimaryResourceID = 1 });
            var start = new DateTime(2026, 3, 2, 9, 0, 0);
            // Cut takes 2, 4 and 9 seconds, the 4 in sequence Line; Weld takes 5.
            foreach (var (process, sequence, seconds) in new[] { (1, 0, 2), (1, 1, 4), (1, 0, 9), (2, 0, 5) })
            {
                new FenvanorCollectedDataViewModel().SaveFenvanorCollectedData(new FenvanorCollectedDataViewModel
                    { ProcessID = process, ObjectID = 1, ResourceID = 1, SequenceID = sequence, StartTime = start, EndTime = start.AddSeconds(seconds), Comments = "ok, dry" });
            }
            csvFile = Path.Combine(Home, "Documents", "SimData", "week1.csv");
        }

        string[] Labels(params string[] names) => names.Select(name => View<Label>(name).Text).ToArray();

        /// <summary>
        /// The report list sits inside the scroll view, and its ItemsSource is read untyped and
        /// cast row by row.
        /// </summary>
        string[] Report() => ((IEnumerable)((ListView)View<ScrollView>("reportsScrollView").Content).ItemsSource).Cast<SequenceStepListViewModel>()
            .Select(row => string.Join(" ", row.ProcessName, row.ObjectName, row.ResourceName, row.SequenceName, row.duration)).ToArray();

        void Generate() => ClickText("Generate");

        [Fact]
        public void AReportListsTheMatchingRowsAndTheirFigures()
        {
            TapText("View Reports");
            Assert.Equal(new[] { "Cut", "Weld", "<Any>" }, View<Picker>("ProcessPicker").Items);
            Assert.Equal("<Any>", View<Picker>("ObjectPicker").SelectedItem);
            // The labels show zeros until the first Generate.
            Assert.Equal(new[] { "Min: 0.00", "Max: 0.00", "Avg: 0.00", "Count: 0" }, Labels("lblMin", "lblMax", "lblAvgDuration", "lblRecords"));

            Generate();
            Assert.Equal(new[] { "Cut Pallet Forklift * 2", "Cut Pallet Forklift Line 4", "Cut Pallet Forklift * 9", "Weld Pallet Forklift * 5" }, Report());
            // The average is (2+4+9+5)/4 = 5.
            Assert.Equal(new[] { "Min: 2.00", "Max: 9.00", "Avg: 5.00", "Count: 4" }, Labels("lblMin", "lblMax", "lblAvgDuration", "lblRecords"));

            Pick("ProcessPicker", "Cut");
            Generate();
            Assert.Equal(3, Report().Length);
            // With Cut only, the average is (2+4+9)/3 = 5 over three rows.
            Assert.Equal(new[] { "Avg: 5.00", "Count: 3" }, Labels("lblAvgDuration", "lblRecords"));

            Pick("ObjectPicker", "Crate");
            Generate();
            // A filter that matches nothing resets every figure to zero instead of keeping the
            // previous ones.
            Assert.Empty(Report());
            Assert.Equal(new[] { "Min: 0.00", "Max: 0.00", "Avg: 0.00", "Count: 0" }, Labels("lblMin", "lblMax", "lblAvgDuration", "lblRecords"));
        }

        [Fact]
        public void ARowOfADeletedProcessShowsDeleted()
        {
            // Weld is deleted after its data was collected; its row still appears, with the name
            // replaced by "-Deleted-".
            new FenvanorProcessViewModel().DeleteFenvanorProcess(2);
            TapText("View Reports");

            Generate();

            Assert.Equal("-Deleted- Pallet Forklift * 5", Report().Last());
        }

        [Fact]
        public void ExportWritesTheLastReportToANamedFile()
        {
            TapText("View Reports");
            Pick("ProcessPicker", "Weld");
            Generate();

            Click("ExportCSV");
            Host.Type(Descendants(Page).OfType<Entry>().Single(), "week1");
            Button save = Descendants(Page).OfType<Button>().First(button => button.Text == "Save");
            Host.Click(save);
            Host.Click(save);

            Assert.Equal("File saved in SimData/week1", Host.Answer(true));
            string[] lines = File.ReadAllLines(csvFile);
            // The header is compared exactly, including its trailing space.
            Assert.Equal("ObjectName,ProcessName,ResourceName,SequenceName,StartTime,EndTime,Duration,Comments ", lines[0]);
            Assert.StartsWith("Pallet,Weld,Forklift,*,", lines.Single(line => !line.StartsWith("ObjectName")));
            // lines[1] is the only data row: duration 5, with the comment quoted because of its
            // comma.
            Assert.EndsWith(",5,\"ok, dry\"", lines[1]);
        }

        [Theory]
        [InlineData("View Reports")]
        [InlineData("Data Graph")]
        public void AnObjectNamedLikeThePlaceholderIsListed(string tile)
        {
            // Adds a real object whose name matches the placeholder, so the picker must show two
            // "<Any>" entries, one for the object and one for the filter.
            Define(new[] { "<Any>" }, new string[0]);

            TapText(tile);

            Assert.Equal(2, View<Picker>("ObjectPicker").Items.Count(item => item == "<Any>"));
        }

        [Theory]
        [InlineData(true, "Cancel", "")]
        [InlineData(true, "Save", "")]
        [InlineData(false, null, "There was an error in granting permissions. Please try to grant permissions in the Application Manager.")]
        public void NoFileWithoutANameOrPermission(bool allow, string button, string message)
        {
            // Decides whether the permission request made on export is granted.
            Plugin.Permissions.CrossPermissions.Current.AllowsOnRequest = allow;
            TapText("View Reports");
            Generate();

            Click("ExportCSV");
            // When permission is denied there is no file dialog to click, so no button is pressed.
            if (button != null)
            {
                ClickText(button);
            }

            Assert.IsType<ViewReportsPage>(Page);
            // Cancel and an empty name raise no alert at all, so a missing last message is
            // compared as "".
            Assert.Equal(message, Host.Alerts.Select(alert => alert.Message).LastOrDefault() ?? "");
            Assert.False(File.Exists(csvFile));
            // The SimData folder itself must not be created either.
            Assert.False(Directory.Exists(Path.GetDirectoryName(csvFile)));
        }

        [Fact]
        public void PlotsOverlayUntilCleared()
        {
            TapText("Data Graph");
            Assert.Equal("<Any>", View<Picker>("ProcessPicker").SelectedItem);
            // Object names appear sorted, with the "<Any>" placeholder last.
            Assert.Equal(new[] { "Crate", "Pallet", "<Any>" }, View<Picker>("ObjectPicker").Items);
            PlotModel Model() => ((PlotView)View<ScrollView>("PlotsScrollView").Content).Model;

            Host.Tap(View<Image>("PlotButton"));
            var series = (LineSeries)Model().Series.Single();
            // X is the observation index, from 0 to 3 in save order, and Y is the duration.
            Assert.Equal(new[] { new DataPoint(0, 2), new DataPoint(1, 4), new DataPoint(2, 9), new DataPoint(3, 5) }, series.Points);
            Assert.Equal(new[] { "Min Duration: 2.00", "Max Duration: 9.00", "Avg Duration: 5.00" }, Labels("lblMin", "lblMax", "lblAvgDuration"));
            // Both axis maxima lie beyond the largest point (x 3, y 9), so the last point is not
            // drawn on the plot edge.
            Assert.True(Model().Axes.Single(axis => axis.Title == "Observation").AbsoluteMaximum > 3);
            Assert.True(Model().Axes.Single(axis => axis.Title == "Value").AbsoluteMaximum > 9);
            Pick("ProcessPicker", "Weld");
            Host.Tap(View<Image>("PlotButton"));
            // A second plot adds a series next to the first instead of replacing it: four points
            // for all processes and one for Weld.
            Assert.Equal(new[] { 4, 1 }, Model().Series.Select(s => ((LineSeries)s).Points.Count));

            Host.Tap(View<Image>("ClearPlotButton"));
            Assert.Empty(Model().Series);

            Pick("ObjectPicker", "Crate");
            Host.Tap(View<Image>("PlotButton"));
            // A filter with no data still adds an empty series and sets the duration labels to
            // zero.
            Assert.Empty(((LineSeries)Model().Series.Single()).Points);
            Assert.Equal(new[] { "Min Duration: 0.00", "Max Duration: 0.00", "Avg Duration: 0.00" }, Labels("lblMin", "lblMax", "lblAvgDuration"));
        }
    }
}
