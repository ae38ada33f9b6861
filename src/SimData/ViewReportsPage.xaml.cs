/*
 * Shows a filtered report of collected timing records and exports it as CSV. Each time the page
 * appears, it reloads objects, processes and resources, adds an "<Any>" entry to each list, and
 * fills the three pickers and the name-keyed dictionaries from them. It then selects "<Any>" in
 * every picker. GenerateReport reads the picked entries through those dictionaries and queries the
 * SQLite table of collected data. It turns each row into a display row with looked-up names and a
 * duration in seconds, updates the min, max, average and count labels, and shows the rows in a
 * ListView. Those rows stay in the listviewmodel field, which the export button writes to a file
 * named in a modal input box once storage permission is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;

using SimData.Models;
using SimData.ViewModels;

namespace SimData
{
	public partial class ViewReportsPage : ContentPage
	{
        /// <summary>
        /// Lookup view models, replaced with new instances in OnAppearing and at the start of each
        /// report build; the report builders use them to turn the IDs in collected rows into names.
        /// </summary>
        private FenvanorResourceViewModels ResourcesVM;
        private FenvanorProcessViewModels ProcessVM;
        private FenvanorObjectViewModels FenvanorObjectsVM;
        /// <summary>
        /// Only this one is created at declaration; GenerateReport replaces it on each run, while
        /// GetReportData uses whatever instance is current.
        /// </summary>
        private FenvanorSequenceViewModels SequenceVM = new FenvanorSequenceViewModels();

        private ObservableCollection<FenvanorResourceViewModel> resources = new ObservableCollection<FenvanorResourceViewModel>();
        private ObservableCollection<FenvanorProcessViewModel> processes = new ObservableCollection<FenvanorProcessViewModel>();
        private ObservableCollection<FenvanorObjectViewModel> simcadobjects = new ObservableCollection<FenvanorObjectViewModel>();
        /// <summary>
        /// Rows of the latest report. Both report builders replace this collection and the CSV
        /// export reads it, so an export before any report writes only the header.
        /// </summary>
        private ObservableCollection<SequenceStepListViewModel> listviewmodel = new ObservableCollection<SequenceStepListViewModel>();
        private ObservableCollection<FenvanorSequenceViewModel> sequences = new ObservableCollection<FenvanorSequenceViewModel>();

        /// <summary>
        /// Null until OnAppearing calls initDictionaries; the report builders index them with the
        /// text of the selected picker item.
        /// </summary>
        private Dictionary<string, FenvanorResourceViewModel> resourcesDict;
        private Dictionary<string, FenvanorProcessViewModel> processDict;
        private Dictionary<string, FenvanorObjectViewModel> objectDict;

        public ViewReportsPage()
		{
			InitializeComponent();
            ExportCSV.Clicked += ExportCSVClick;
        }

        /* Updates the scrollview with the report entries */
        private void updateScrollView(ObservableCollection<SequenceStepListViewModel> listviewmodel)
        {
            // A new ListView is built on each call and replaces the scroll view's content, bound
            // directly to the collection passed in.
            ListView listview = new ListView
            {
                ItemsSource = listviewmodel,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new ViewCell();
                    var grid = new Grid();
                    // Six equal columns are defined, but the labels below use only columns 0 to 3.
                    for (int i = 0; i < 6; i++)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition());
                    }
                    var col1 = new Label { FontSize = 14 };
                    col1.SetBinding(Label.TextProperty, "ProcessName");
                    grid.Children.Add(col1, 0, 0);
                    var col2 = new Label { FontSize = 14 };
                    col2.SetBinding(Label.TextProperty, "ObjectName");
                    grid.Children.Add(col2, 1, 0);
                    var col3 = new Label { FontSize = 14 };
                    col3.SetBinding(Label.TextProperty, "ResourceName");
                    grid.Children.Add(col3, 2, 0);
                    // The start and end labels sit in column 3 under the duration label with
                    // transparent text, so only the duration can be seen in that column.
                    var col4 = new Label { FontSize = 14, TextColor = Color.Transparent };
                    col4.SetBinding(Label.TextProperty, "StartTime");
                    grid.Children.Add(col4, 3, 0);
                    var col5 = new Label { FontSize = 14, TextColor = Color.Transparent };
                    col5.SetBinding(Label.TextProperty, "EndTime");
                    grid.Children.Add(col5, 3, 0);
                    var col6 = new Label { FontSize = 14 };
                    // Binds to the lowercase duration property, which holds seconds.
                    col6.SetBinding(Label.TextProperty, "duration");
                    grid.Children.Add(col6, 3, 0);
                    var OuterStack = new StackLayout { Padding = new Thickness(0, 4), Orientation = StackOrientation.Horizontal };
                    OuterStack.Children.Add(grid);
                    cell.View = OuterStack;
                    return cell;
                })
            };
            reportsScrollView.Content = listview;
        }

        /// <summary>
        /// The dictionaries are keyed by Name; for a duplicate name, such as a stored entry named
        /// "&lt;Any&gt;", the last one added is kept. The picker text is the key used later to find
        /// the selected view model.
        /// </summary>
        private void initDictionaries()
        {
            ResourcePicker.Items.Clear();
            resourcesDict = new Dictionary<string, FenvanorResourceViewModel>();
            foreach (FenvanorResourceViewModel resource in resources)
            {
                // Picker items follow the order of the source collection, so the "<Any>" entry
                // appended in OnAppearing comes last.
                resourcesDict[resource.Name] = resource; //add to dictionary
                ResourcePicker.Items.Add(resource.Name); //add to picker
            }

            ProcessPicker.Items.Clear();
            processDict = new Dictionary<string, FenvanorProcessViewModel>();
            foreach (FenvanorProcessViewModel process in processes)
            {
                processDict[process.Name] = process; //add to dictionary
                ProcessPicker.Items.Add(process.Name); //add to picker
            }

            ObjectPicker.Items.Clear();
            objectDict = new Dictionary<string, FenvanorObjectViewModel>();
            foreach (FenvanorObjectViewModel obj in simcadobjects)
            {
                objectDict[obj.Name] = obj; //add to dictionary
                ObjectPicker.Items.Add(obj.Name); //add to picker
            }
        }

        /// <summary>
        /// Runs each time the page is shown, so every return to the page resets the picker choices
        /// to "&lt;Any&gt;" and the summary labels to zero.
        /// </summary>
        protected override void OnAppearing()
        {
            lblMin.Text = "Min: 0.00";
            lblMax.Text = "Max: 0.00";
            lblAvgDuration.Text = "Avg: 0.00";
            lblRecords.Text = "Count: 0";
            FenvanorObjectsVM = new FenvanorObjectViewModels();
            simcadobjects = FenvanorObjectsVM.GetObjects();
            FenvanorObjectViewModel anyObj = new FenvanorObjectViewModel();
            anyObj.Name = "<Any>";
            // The placeholder is added after the stored objects, so it is the last picker item;
            // its Name is what the report builders test to drop that filter.
            simcadobjects.Add(anyObj);
            ResourcesVM = new FenvanorResourceViewModels();
            resources = ResourcesVM.GetResources();
            FenvanorResourceViewModel anyRes = new FenvanorResourceViewModel();
            anyRes.Name = "<Any>";
            resources.Add(anyRes);
            ProcessVM = new FenvanorProcessViewModels();
            processes = ProcessVM.GetProcesss();
            FenvanorProcessViewModel anyProc = new FenvanorProcessViewModel();
            anyProc.Name = "<Any>";
            processes.Add(anyProc);
            initDictionaries();
            // IndexOf finds the first item with that text; if a stored entry is also named
            // "<Any>", that stored item is selected, but its text still maps to the placeholder in
            // the dictionary.
            ObjectPicker.SelectedIndex = ObjectPicker.Items.IndexOf(anyObj.Name);
            ProcessPicker.SelectedIndex = ProcessPicker.Items.IndexOf(anyProc.Name);
            ResourcePicker.SelectedIndex = ResourcePicker.Items.IndexOf(anyRes.Name);

            return;
        }

        /// <summary>
        /// Builds the report for the current picker choices. The dictionary lookups run before the
        /// try block, so each picker must hold a selection, which OnAppearing provides. Anything
        /// thrown inside the try is swallowed, and the rows collected up to that point are still
        /// shown.
        /// </summary>
        private void GenerateReport(object sender, EventArgs e)
        {
            ResourcesVM = new FenvanorResourceViewModels();
            ProcessVM = new FenvanorProcessViewModels();
            FenvanorObjectsVM = new FenvanorObjectViewModels();
            SequenceVM = new FenvanorSequenceViewModels();
            FenvanorProcessViewModel selectedProcess = processDict[ProcessPicker.Items[ProcessPicker.SelectedIndex]];
            FenvanorObjectViewModel selectedObject = objectDict[ObjectPicker.Items[ObjectPicker.SelectedIndex]];
            FenvanorResourceViewModel selectedResource = resourcesDict[ResourcePicker.Items[ResourcePicker.SelectedIndex]];

            ObservableCollection<FenvanorCollectedDataViewModel> collecteddatareport = new ObservableCollection<FenvanorCollectedDataViewModel>();
            listviewmodel = new ObservableCollection<SequenceStepListViewModel>();
            try
            {
                // Each bound works with the ID test in the query. For "<Any>" it is -1, so every
                // row with a non-negative ID passes. Otherwise it is 99999999, so a row passes
                // only if its ID equals the picked Id or is above that bound. Example: picking a
                // process with Id 7 keeps rows whose ProcessID is 7.
                int maxprocessid = 99999999;
                if (selectedProcess.Name.Equals("<Any>")) { maxprocessid = -1; }
                int maxobjectid = 99999999;
                if (selectedObject.Name.Equals("<Any>")){maxobjectid = -1;}
                int maxresourceid = 99999999;
                if (selectedResource.Name.Equals("<Any>")) { maxresourceid = -1; }

                // Min starts high and max starts at 0, so the first row always sets min, and max
                // never reports below 0.00 even when a duration is negative.
                float minval = 100000000.0f;
                float maxval = 0.0f;
                float runningsum = 0.0f;
                int myCount = 0;

                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.SimDataDB.DatabasePath))
                {
                    string nameProc = "";
                    string nameObj = "";
                    string nameRes = "";
                    string nameSeq = "";

                    // A row must pass all three tests, and rows come back in DataIndex order,
                    // which is the order they are listed and exported.
                    var list = conn.Table<FenvanorCollectedData>().Where(
                         c => (c.ProcessID == selectedProcess.Id || c.ProcessID > maxprocessid)
                        && (c.ObjectID == selectedObject.Id || c.ObjectID > maxobjectid)
                        && (c.ResourceID == selectedResource.Id || c.ResourceID > maxresourceid)
                        ).OrderBy(c => c.DataIndex);
                    foreach (FenvanorCollectedData data in list)
                    {
                        float myduration = 0.0f;
                        // Duration is end minus start in seconds, e.g. 10:00:00 to 10:01:30 gives
                        // 90.0; an end before the start gives a negative value.
                        TimeSpan diff = data.EndTime - data.StartTime;
                        myduration = (float)diff.TotalSeconds;
                        var dataViewModel = new FenvanorCollectedDataViewModel
                        {
                            Id = data.DataIndex,
                            Comments = data.Comments,
                            ObjectID = data.ObjectID,
                            ResourceID = data.ResourceID,
                            ProcessID = data.ProcessID,
                            SequenceID = data.SequenceID,
                            StartTime = data.StartTime,
                            EndTime = data.EndTime,
                            Duration = myduration
                        };
                        try
                        {
                            // Names longer than 16 characters are cut to their first 15, so a
                            // 20-character name shows 15 characters while a 16-character name is
                            // kept whole.
                            nameProc = ProcessVM.FindProcessWithID(data.ProcessID).Name;
                            if (nameProc.Length>16)
                            {
                                nameProc = nameProc.Substring(0, 15);
                            }
                        }
                        catch { nameProc = "N/A"; }
                        // A lookup that throws becomes "N/A" and then "-Deleted-"; a process whose
                        // stored name is "N/A" shows the same way.
                        if (nameProc=="N/A"){
                            nameProc = "-Deleted-";
                        }
                        try
                        {
                            // Resource, object and sequence lookups that throw show "*" instead of
                            // a name.
                            nameRes = ResourcesVM.FindResourceWithID(data.ResourceID).Name;
                            if (nameRes.Length > 16)
                            {
                                nameRes = nameRes.Substring(0, 15);
                            }
                        }
                        catch { nameRes = "*"; }
                        try
                        {
                            nameObj = FenvanorObjectsVM.FindObjectWithID(data.ObjectID).Name;
                            if (nameObj.Length > 16)
                            {
                                nameObj = nameObj.Substring(0, 15);
                            }
                        }
                        catch { nameObj = "*"; }
                        try
                        {
                            nameSeq = SequenceVM.GetSequenceWithID(data.SequenceID).Name;
                            if (nameSeq.Length > 16)
                            {
                                nameSeq = nameSeq.Substring(0, 15);
                            }
                        }
                        catch { nameSeq = "*"; }


                        // Display row for the list and the CSV; the start and end times are
                        // carried in full, while names may be shortened.
                        var dataReport = new SequenceStepListViewModel //make my data for my List View
                        {
                            duration = myduration,
                            ProcessName = nameProc,
                            ObjectName = nameObj,
                            ResourceName = nameRes,
                            Description = data.Comments,
                            SequenceName = nameSeq,
                            StartTime = data.StartTime,
                            EndTime = data.EndTime
                        };
                        // Example: durations 2.5, 4 and 1.5 give min 1.50, max 4.00, avg 2.67 (8 /
                        // 3) and count 3.
                        if (dataViewModel.Duration > maxval) { maxval = dataViewModel.Duration; }
                        if (dataViewModel.Duration < minval) { minval = dataViewModel.Duration; }
                        runningsum += dataViewModel.Duration;
                        myCount += 1;
                        collecteddatareport.Add(dataViewModel);
                        listviewmodel.Add(dataReport); //this is the main data
                    }
                }

                // With no matching rows the labels return to their zero text, so the average is
                // never computed from a zero count.
                if (myCount < 1)
                {
                    lblMin.Text = "Min: 0.00";
                    lblMax.Text = "Max: 0.00";
                    lblAvgDuration.Text = "Avg: 0.00";
                    lblRecords.Text = "Count: 0";
                }
                else
                {
                    float avgval = runningsum / myCount;
                    // "n2" formats with two decimals and group separators in the current culture.
                    lblMin.Text = "Min: " + minval.ToString("n2");
                    lblMax.Text = "Max: " + maxval.ToString("n2");
                    lblAvgDuration.Text = "Avg: " + avgval.ToString("n2");
                    lblRecords.Text = "Count: " + myCount.ToString();
                }
            }
            catch
            {

            }
            // Runs even after a swallowed exception, showing whatever rows were added to
            // listviewmodel.
            updateScrollView(listviewmodel);
        }

        /// <summary>
        /// Builds the same rows as GenerateReport and updates the labels, but returns the rows
        /// instead of showing them. It differs in three ways. The "&lt;Any&gt;" bound is 0, so a
        /// row with ID 0 passes only by matching the picked Id. Names are not shortened. A lookup
        /// that throws ends the loop through the outer catch, which returns the rows built before
        /// it.
        /// </summary>
        private ObservableCollection<SequenceStepListViewModel> GetReportData()
        {
            ResourcesVM = new FenvanorResourceViewModels();
            ProcessVM = new FenvanorProcessViewModels();
            FenvanorObjectsVM = new FenvanorObjectViewModels();
            FenvanorProcessViewModel selectedProcess = processDict[ProcessPicker.Items[ProcessPicker.SelectedIndex]];
            FenvanorObjectViewModel selectedObject = objectDict[ObjectPicker.Items[ObjectPicker.SelectedIndex]];
            FenvanorResourceViewModel selectedResource = resourcesDict[ResourcePicker.Items[ResourcePicker.SelectedIndex]];

            ObservableCollection<FenvanorCollectedDataViewModel> collecteddatareport = new ObservableCollection<FenvanorCollectedDataViewModel>();
            listviewmodel = new ObservableCollection<SequenceStepListViewModel>();
            try
            {
                int maxprocessid = 99999999;
                if (selectedProcess.Name.Equals("<Any>")) { maxprocessid = 0; }
                int maxobjectid = 99999999;
                if (selectedObject.Name.Equals("<Any>")) { maxobjectid = 0; }
                int maxresourceid = 99999999;
                if (selectedResource.Name.Equals("<Any>")) { maxresourceid = 0; }

                float minval = 100000000.0f;
                float maxval = 0.0f;
                float runningsum = 0.0f;
                int myCount = 0;

                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.SimDataDB.DatabasePath))
                {
                    var list = conn.Table<FenvanorCollectedData>().Where(
                         c => (c.ProcessID == selectedProcess.Id || c.ProcessID > maxprocessid)
                        && (c.ObjectID == selectedObject.Id || c.ObjectID > maxobjectid)
                        && (c.ResourceID == selectedResource.Id || c.ResourceID > maxresourceid)
                        ).OrderBy(c => c.DataIndex);
                    foreach (FenvanorCollectedData data in list)
                    {
                        float myduration = 0.0f;
                        TimeSpan diff = data.EndTime - data.StartTime;
                        myduration = (float)diff.TotalSeconds;
                        var dataViewModel = new FenvanorCollectedDataViewModel
                        {
                            Id = data.DataIndex,
                            Comments = data.Comments,
                            ObjectID = data.ObjectID,
                            ResourceID = data.ResourceID,
                            ProcessID = data.ProcessID,
                            SequenceID = data.SequenceID,
                            StartTime = data.StartTime,
                            EndTime = data.EndTime,
                            Duration = myduration
                        };
                        // Each name comes straight from its lookup, with no fallback text.
                        var dataReport = new SequenceStepListViewModel
                        {
                            duration = myduration,
                            ProcessName = ProcessVM.FindProcessWithID(data.ProcessID).Name,
                            ObjectName = FenvanorObjectsVM.FindObjectWithID(data.ObjectID).Name,
                            ResourceName = ResourcesVM.FindResourceWithID(data.ResourceID).Name,
                            Description = data.Comments,
                            SequenceName = SequenceVM.GetSequenceWithID(data.SequenceID).Name,
                            StartTime = data.StartTime,
                            EndTime = data.EndTime
                        };
                        if (dataViewModel.Duration > maxval) { maxval = dataViewModel.Duration; }
                        if (dataViewModel.Duration < minval) { minval = dataViewModel.Duration; }
                        runningsum += dataViewModel.Duration;
                        myCount += 1;
                        collecteddatareport.Add(dataViewModel);
                        listviewmodel.Add(dataReport);
                    }
                }
                if (myCount < 1)
                {
                    lblMin.Text = "Min: 0.00";
                    lblMax.Text = "Max: 0.00";
                    lblAvgDuration.Text = "Avg: 0.00";
                    lblRecords.Text = "Count: 0";
                }
                else
                {
                    float avgval = runningsum / myCount;
                    lblMin.Text = "Min: " + minval.ToString("n2");
                    lblMax.Text = "Max: " + maxval.ToString("n2");
                    lblAvgDuration.Text = "Avg: " + avgval.ToString("n2");
                    lblRecords.Text = "Count " + myCount.ToString();
                }
            }
            catch
            {

            }
            // The same collection is also stored in the listviewmodel field, so a later CSV export
            // writes these rows.
            return listviewmodel;
        }

        /// <summary>
        /// Shows a modal page with a text entry and returns a task that completes only when Save or
        /// Cancel is tapped. Save yields the entry text and Cancel yields an empty string; callers
        /// await the task to wait for the choice.
        /// </summary>
        public static Task<string> InputBox(INavigation navigation)
        {
            // wait in this proc until user selects a button
            var tcs = new TaskCompletionSource<string>();

            Label header = new Label
            {
                Text = "Export CSV",
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            Label lbl = new Label { Text = "Enter the CSV File Name:" };

            Entry txtInput = new Entry { 
                Text = "" 
            };
            Button okButton = new Button
            {
                Text = "Save",
                WidthRequest = 100,
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            // Only the first tap on Save or Cancel closes the popup and passes its result; another
            // tap while it closes does nothing.
            bool answered = false;
            okButton.Clicked += async (s, e) =>
            {
                if (answered) return;
                answered = true;
                // close page
                var result = txtInput.Text;
                // The modal is closed before the result is set, so code awaiting the task resumes
                // after the popup is gone.
                await navigation.PopModalAsync();
                // pass result
                tcs.SetResult(result);
            };
            Button cancelButton = new Button
            {
                Text = "Cancel",
                WidthRequest = 100,
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            cancelButton.Clicked += async (s, e) =>
            {
                if (answered) return;
                answered = true;
                // close page
                await navigation.PopModalAsync();
                // pass empty result
                tcs.SetResult("");
            };
            var btnstack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { okButton, cancelButton }
            };
            var buttonStackLayout = new StackLayout
            {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { header, lbl, txtInput,btnstack },
                BackgroundColor = Color.Gray,
            };

            var popupPage = new ContentPage
            {
                Content = buttonStackLayout
            };
            // The push is not awaited, so the method returns the pending task at once, and focus
            // is requested while the page is being shown.
            navigation.PushModalAsync(popupPage);
            popupPage.BackgroundColor = Color.Gray;
            txtInput.Focus();
            return tcs.Task;
        }

        /// <summary>
        /// Handles the export button. It confirms storage permission, asks for a file name, then
        /// saves the current report rows as CSV through the platform ISaveAndLoad service obtained
        /// from DependencyService.
        /// </summary>
        public async void ExportCSVClick(object sender, EventArgs e)
        { 
            PermissionStatus statusStorage;
            try
            {
                statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (statusStorage != PermissionStatus.Granted)
                {
                    // The explanation alert appears only when the platform says a rationale should
                    // be shown; the permission request follows either way.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await DisplayAlert("Export CSV", "Permission to access device storage is required.", "Ok");
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] {Permission.Storage});
                    // The status is replaced with the request result so the check below sees the
                    // user's answer.
                    statusStorage = results[Permission.Storage];

                }
                if (statusStorage != PermissionStatus.Granted)
                {
                    await DisplayAlert("Export CSV", "There was an error in granting permissions. Please try to grant permissions in the Application Manager.", "Ok");
                    return;
                }
            }
            catch(Exception exc)
            {
                // A failure while checking or requesting permission gives the same alert and stops
                // the export.
                await DisplayAlert("Export CSV", "There was an error in granting permissions. Please try to grant permissions in the Application Manager.", "Ok");
                return;
            }
            string savefile = await InputBox(this.Navigation);
            // Cancel returns an empty string, so nothing is saved; the text "Enter File Name" is
            // also refused as a name.
            if (!savefile.Equals("Enter File Name") && !savefile.Equals(""))
            {
                string csvstring = GenerateCSV_String();
                // ".csv" is appended here, while the confirmation alert shows the name without it.
                DependencyService.Get<ISaveAndLoad>().SaveText(savefile + ".csv", csvstring);
                await DisplayAlert("Export CSV", "File saved in SimData/" + savefile, "Ok");
            }
        }

        private string GenerateCSV_String()
        {
            // The header lists the columns in the same order as each row's values and ends with a
            // space before the line break.
            string csvstring= "ObjectName,ProcessName,ResourceName,SequenceName,StartTime,EndTime,Duration,Comments \n";
            foreach (SequenceStepListViewModel data in listviewmodel)
            {
                // Values are joined with commas, and one holding a comma, quote or line break is
                // quoted. Each row ends in "\n", and the duration is written in seconds.
                csvstring += string.Join(",", new object[] { data.ObjectName, data.ProcessName, data.ResourceName, data.SequenceName, data.StartTime, data.EndTime, data.duration, data.Description }.Select(Field)) + "\n";
            }
            return csvstring;

            // The quotes inside a quoted value are doubled.
            string Field(object value)
            {
                // Convert.ToString turns a null value into an empty field and formats dates and
                // floats in the current culture, so a comma decimal separator makes the duration
                // quoted. Example: a"b,c becomes "a""b,c".
                string text = Convert.ToString(value);
                return text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
            }
        }
    }
}
