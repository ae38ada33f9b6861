/*
 * Shows a page where the user picks a process, object and resource, each with an "<Any>" choice,
 * and plots the durations of matching collected-data rows as a line chart with min, max and
 * average labels. OnAppearing reloads the three lists from their view models, appends the "<Any>"
 * placeholders and calls initDictionaries, which fills the pickers and the name-to-item lookups
 * that GeneratePlot_Click later reads. GeneratePlot_Click queries the SQLite table, turns each
 * row's end-minus-start time into seconds, fills PlotLines and the labels, then adds one line
 * series to the shared plotModel. ClearPlot_Click and the constructor replace the model and view
 * with fresh ones from generatePlotModel, so series from repeated clicks pile up until a clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using SimData.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SimData.ViewModels;
using SimData.Services;
using System.Runtime.CompilerServices;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Axes;
using SQLite;
using System.Diagnostics;

namespace SimData
{
    public partial class GraphsPage : ContentPage
    {

        System.Random random = new System.Random();
        /// <summary>
        /// The view and model are replaced together by the constructor and ClearPlot_Click;
        /// GeneratePlot_Click adds series to whichever model is current.
        /// </summary>
        PlotView plot;
        PlotModel plotModel;

        ObservableCollection<FenvanorResourceViewModel> resources = new ObservableCollection<FenvanorResourceViewModel>();
        ObservableCollection<FenvanorProcessViewModel> processes = new ObservableCollection<FenvanorProcessViewModel>();
        ObservableCollection<FenvanorObjectViewModel> simcadobjects = new ObservableCollection<FenvanorObjectViewModel>();
        ObservableCollection<SequenceStepListViewModel> listviewmodel = new ObservableCollection<SequenceStepListViewModel>();

        /// <summary>
        /// Rebuilt on each plot click, with one entry per matching row in DataIndex order.
        /// </summary>
        List<DataObservationPair> PlotLines;

        FenvanorResourceViewModels ResourcesVM;
        FenvanorObjectViewModels ObjectsVM;
        FenvanorProcessViewModels ProcessVM;

        public GraphsPage()
        {
            InitializeComponent();
            // Both axis maxima start at 1 and only grow as plots are added.
            plotModel = generatePlotModel(1, 1);
            plot = new PlotView { Model = plotModel, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            PlotsScrollView.Content = plot;
        }


        /// <summary>
        /// Rebuilds each picker and its name lookup from the current collections; for a repeated
        /// name, such as a real item named "&lt;Any&gt;", the lookup keeps the last one added.
        /// </summary>
        void initDictionaries()
        {
            ResourcePicker.Items.Clear();
            resourcesDict = new Dictionary<string, FenvanorResourceViewModel>();
            foreach (FenvanorResourceViewModel item in resources)
            {
                // Assigning by key rather than calling Add lets a repeated name overwrite the
                // earlier entry instead of throwing; a null Name would still throw.
                resourcesDict[item.Name] = item;
                ResourcePicker.Items.Add(item.Name);
            }

            ProcessPicker.Items.Clear();
            processDict = new Dictionary<string, FenvanorProcessViewModel>();
            foreach (FenvanorProcessViewModel item in processes)
            {
                processDict[item.Name] = item;
                ProcessPicker.Items.Add(item.Name);
            }

            ObjectPicker.Items.Clear();
            objectDict = new Dictionary<string, FenvanorObjectViewModel>();
            foreach (FenvanorObjectViewModel item in simcadobjects)
            {
                objectDict[item.Name] = item;
                ObjectPicker.Items.Add(item.Name);
            }

        }
        /// <summary>
        /// Runs each time the page is shown, so the lists are reloaded and all three pickers go
        /// back to "&lt;Any&gt;". Each placeholder is appended after the loaded items, so it is the
        /// last picker entry and the one the lookup keeps for its name.
        /// </summary>
        protected override void OnAppearing()
        {
            lblMin.Text = "Min Duration: 0.00";
            lblMax.Text = "Max Duration: 0.00";
            lblAvgDuration.Text = "Avg Duration: 0.00";

            ObjectsVM = new FenvanorObjectViewModels();
            simcadobjects = ObjectsVM.GetObjects();
            FenvanorObjectViewModel deftobj = new FenvanorObjectViewModel { Name = "<Any>" };
            simcadobjects.Add(deftobj);

            ResourcesVM = new FenvanorResourceViewModels();
            resources = ResourcesVM.GetResources();
            FenvanorResourceViewModel defrsrc = new FenvanorResourceViewModel { Name = "<Any>" };
            resources.Add(defrsrc);

            ProcessVM = new FenvanorProcessViewModels();
            processes = ProcessVM.GetProcesss();
            FenvanorProcessViewModel defproc = new FenvanorProcessViewModel { Name = "<Any>" };
            processes.Add(defproc);


            // Must run after the placeholders are appended so they appear in the pickers and the
            // lookups.
            initDictionaries();

            // IndexOf returns the first entry with the name, so a loaded item named "<Any>" would
            // be selected rather than the placeholder, even though the lookup maps that name to
            // the placeholder.
            ObjectPicker.SelectedIndex=ObjectPicker.Items.IndexOf(deftobj.Name);
            ProcessPicker.SelectedIndex=ProcessPicker.Items.IndexOf(defproc.Name);
            ResourcePicker.SelectedIndex=ResourcePicker.Items.IndexOf(defrsrc.Name);
        }
        /// <summary>
        /// One chart point: Observation is the zero-based position of the row in the query result
        /// and Value is its duration in seconds.
        /// </summary>
        public class DataObservationPair
        {
            public int Observation { get; set; }
            public float Value { get; set; }
        }

        /// <summary>
        /// Converts item to string
        /// </summary>
        public class DateToStringConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Writes a two-digit month, a two-digit day and a four-digit year separated by
                // slashes, the same in every culture; a value that is not a boxed DateTime makes
                // the cast throw.
                return ((DateTime)value).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only one-way bindings can use this converter, since converting back throws.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Keyed by item name and filled by initDictionaries; they stay null until OnAppearing has
        /// run, and GeneratePlot_Click reads them.
        /// </summary>
        private Dictionary<string, FenvanorResourceViewModel> resourcesDict;
        private Dictionary<string, FenvanorProcessViewModel> processDict;
        private Dictionary<string, FenvanorObjectViewModel> objectDict;

        public void GeneratePlot_Click(System.Object sender, System.EventArgs e)
        {
            int observation = 0;
            string title = "";
            // Looks up by the picker's displayed name; for a repeated name initDictionaries kept
            // the last item with it.
            FenvanorProcessViewModel selproc = processDict[ProcessPicker.Items[ProcessPicker.SelectedIndex]];
            FenvanorObjectViewModel selobj = objectDict[ObjectPicker.Items[ObjectPicker.SelectedIndex]];
            FenvanorResourceViewModel selres = resourcesDict[ResourcePicker.Items[ResourcePicker.SelectedIndex]];
            // minobs starts above any expected duration so the first row replaces it; maxobs
            // starts at 0, so it only moves for positive durations.
            float minobs=100000000, maxobs=0, totobs=0;

            ObservableCollection<FenvanorCollectedDataViewModel> shownobjects = new ObservableCollection<FenvanorCollectedDataViewModel>();
            listviewmodel = new ObservableCollection<SequenceStepListViewModel>();
            PlotLines = new List<DataObservationPair>();

            ProcessVM = new FenvanorProcessViewModels();

            ObjectsVM = new FenvanorObjectViewModels();

            ResourcesVM = new FenvanorResourceViewModels();
            try
            {
                // Each ID filter in the query accepts a row whose ID equals the selected item's Id
                // or exceeds this bound. A named choice keeps the bound at 99999999, so only equal
                // IDs pass; "<Any>" drops it to -1, so every non-negative ID passes. For example,
                // with process Id 3 chosen, a row with ProcessID 7 fails both tests, while under
                // "<Any>" it passes because 7 > -1.
                int maxprocessid = 99999999;
               
                if(selproc.Name.Equals("<Any>"))
                {
                    maxprocessid = -1;
                }else
                {
                    title = "Process: " + selproc.Name;
                }
                
                int maxobjectid = 99999999;
                if (selobj.Name.Equals("<Any>"))
                {
                    maxobjectid = -1;
                }
                else
                {
                    title += " Object: " + selobj.Name;
                }
                
                int maxresourceid = 99999999;
                if (selres.Name.Equals("<Any>"))
                {
                    maxresourceid = -1;
                }
                else
                {
                    title += " Resource: " + selres.Name;
                }
                
                if (selproc.Name.Equals("<Any>") && selobj.Name.Equals("<Any>") && selres.Name.Equals("<Any>"))
                {
                    title = "All Data";
                }

                // The connection opens on the app's database path and closes at the end of the
                // block; the query runs only when the foreach enumerates it.
                using (SQLiteConnection conn = new SQLiteConnection(App.SimDataDB.DatabasePath))
                {
                    var scdata = conn.Table<FenvanorCollectedData>()
                    .Where(c => (c.ProcessID == selproc.Id || c.ProcessID > maxprocessid))
                    .Where(c => (c.ObjectID == selobj.Id || c.ObjectID > maxobjectid))
                    .Where(c => (c.ResourceID == selres.Id || c.ResourceID > maxresourceid))
                    .OrderBy(c=>c.DataIndex);
                    foreach (var scdataItem in scdata)
                    {
                        float disp = 0f;
                        // Duration is end minus start in seconds, fractions kept; a row running
                        // from 10:00:00 to 10:00:30 gives 30.
                        TimeSpan ts = scdataItem.EndTime - scdataItem.StartTime;
                        disp = (float)ts.TotalSeconds;
                         
                        shownobjects.Add(new FenvanorCollectedDataViewModel
                        {
                            Id = scdataItem.DataIndex,
                            Comments = scdataItem.Comments,
                            ObjectID = scdataItem.ObjectID,
                            ResourceID = scdataItem.ResourceID,
                            ProcessID = scdataItem.ProcessID,
                            SequenceID = scdataItem.SequenceID,
                            StartTime = scdataItem.StartTime,
                            EndTime = scdataItem.EndTime,
                            Duration = disp
                        });
                        // observation counts only rows that were added, so it serves both as the X
                        // value and, after the loop, as the row count for the average.
                        PlotLines.Add(new DataObservationPair { Observation = observation, Value = disp });
                        if(disp>maxobs)
                        {
                            maxobs = disp;
                        }
                        if(disp<minobs)
                        {
                            minobs = disp;
                        }
                        totobs += disp;
                        observation++;
                    }
                }
    
                // With no rows the labels go back to zero instead of showing the min sentinel or
                // dividing by zero.
                if(observation < 1)
                {
                    lblMin.Text = "Min Duration: 0.00";
                    lblMax.Text = "Max Duration: 0.00";
                    lblAvgDuration.Text = "Avg Duration: 0.00";
                }else
                {
                    // For durations of 2, 4 and 9 seconds the labels show 2.00, 9.00 and 5.00;
                    // "n2" uses the current culture's separators.
                    float avgdur = totobs / observation;
                    lblMin.Text = "Min Duration: "+minobs.ToString("n2");
                    lblMax.Text = "Max Duration: "+maxobs.ToString("n2");
                    lblAvgDuration.Text = "Avg Duration: "+avgdur.ToString("n2");
                }
            }
            catch
            {

            }
            
   
            // Runs even after an exception above has been swallowed, drawing whatever PlotLines
            // holds, possibly nothing.
            LineSeries ds = new LineSeries();
            ds.Color = OxyColors.DarkBlue;
            // Both maxima start at 0, so an empty PlotLines leaves the axes as they are.
            int plotwinmaxX = 0; float plotwinmaxY = 0;
            foreach (DataObservationPair line in PlotLines)
            {
                ds.Points.Add(new DataPoint(line.Observation, line.Value));
                if (plotwinmaxX < line.Observation)
                {
                    plotwinmaxX = line.Observation;
                }
                if (plotwinmaxY < line.Value)
                {
                    plotwinmaxY = line.Value;
                }
            }
            

            ds.StrokeThickness = 3;
            // Axes are found by title, so these titles must match the ones set in
            // generatePlotModel. AbsoluteMaximum only grows, to the data maximum plus 5: with 20
            // rows X reaches 19, above the initial 1, so the limit becomes 24, and a later,
            // smaller plot keeps 24.
            if (plotModel.Axes.First(obj => obj.Title == "Observation").AbsoluteMaximum < plotwinmaxX)
            {
                plotModel.Axes.First(obj => obj.Title == "Observation").AbsoluteMaximum = plotwinmaxX+5;
            }
            if (plotModel.Axes.First(obj => obj.Title == "Value").AbsoluteMaximum < plotwinmaxY)
            {
                plotModel.Axes.First(obj => obj.Title == "Value").AbsoluteMaximum = plotwinmaxY+5;
            }
            // The series is added to the existing model, so earlier series stay until
            // ClearPlot_Click replaces the model.
            plotModel.Series.Add(ds);
            plotModel.IsLegendVisible = true;
            
            // Clearing and then reassigning Model makes the view see a changed value and redraw
            // with the new series and limits; assigning the same model again would not change the
            // property.
            plot.Model = null;
            plot.Model = plotModel;
        }

        public void ClearPlot_Click(System.Object sender, System.EventArgs e)
        {
            // Builds a fresh model and view rather than removing series, which also resets both
            // axis maxima to 1.
            plotModel = generatePlotModel(1, 1);
            plot = new PlotView { Model = plotModel, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            PlotsScrollView.Content = plot;
        }
        /// <summary>
        /// Builds an empty model with a bottom X axis titled "Observation" and a left Y axis titled
        /// "Value", limited to 0 through maxX and 0 through maxY for panning and zooming;
        /// GeneratePlot_Click finds the axes by these titles.
        /// </summary>
        public PlotModel generatePlotModel(int maxX, int maxY)
        {
            var plotModel = new PlotModel
            {
                PlotAreaBackground = OxyColors.White,
                LegendBackground = OxyColors.LightGray,
                Background = OxyColors.DarkGray,
                TextColor = OxyColors.White
            };
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                AbsoluteMinimum = 0,
                AbsoluteMaximum = maxX,
                Title = "Observation",
                AxislineThickness = 5,
                MajorGridlineThickness = 3,
                MinorGridlineThickness = 2,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.LightGray
            });
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                AbsoluteMinimum = 0,
                AbsoluteMaximum = maxY,
                Title = "Value" ,
                AxislineThickness = 5,
                MajorGridlineThickness = 3,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.LightGray
            });
            
            plotModel.DefaultFontSize = 16;
            plotModel.LegendFontSize = 10;
            return plotModel;

        }

    }
}
