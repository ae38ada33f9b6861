/*
 * Lets the user build a set of timing tiles, each pairing a chosen process with an optional object
 * and resource, and then time each tile by tapping it. Picker choices are turned into view models
 * through name-keyed dictionaries that initDictionaries and updateRelatedDictionaries rebuild.
 * AddProcessClick puts a new collected-data record at the front of the static ProcessesGrid,
 * rebuilds the parallel static ProcessesGridVM, and then initGridTiles redraws the three-column
 * tile grid. One tap stamps a start time; the next stamps an end time, works out the duration and
 * saves a copy of the record. A delete mode, switched by DeleteProcessDefClick, turns tiles yellow
 * and makes taps remove entries, which keeps both static lists index-aligned with each row's
 * ListID.
 */
using SimData.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Windows.Input;

//**************************************************************************
//*                      MultipleProcessCollectionPage
//**************************************************************************

namespace SimData
{
    public partial class MultipleProcessCollectionPage : ContentPage
    {

        private FenvanorProcessViewModels FenvanorProcesssVM;
        private ObservableCollection<FenvanorProcessViewModel> FenvanorProcesss;

        //Class Level Variables
        private Dictionary<string, Grid> gridTiles;
        /// <summary>
        /// Maps each Process_Picker item text to its process view model. The "-Click to Add-"
        /// placeholder key maps to null, so resolving the first item yields no process. Because
        /// Dictionary.Add throws on a repeated key, two processes with the same name would make
        /// initDictionaries throw.
        /// </summary>
        private Dictionary<string, FenvanorProcessViewModel> processDict;
        /// <summary>
        /// Rebuilt by updateRelatedDictionaries from the objects related to the chosen process,
        /// keyed by name, with "None" mapped to null.
        /// </summary>
        private Dictionary<string, FenvanorObjectViewModel> objectDict;
        /// <summary>
        /// Rebuilt alongside objectDict the same way, for resources, with "None" mapped to null.
        /// </summary>
        private Dictionary<string, FenvanorResourceViewModel> resourceDict;
        /// <summary>
        /// When true, tile taps delete instead of timing, tiles are drawn yellow with black text,
        /// and AddProcess_Button and DeleteProcess_Button are disabled. It is cleared by a second
        /// DeleteProcessDefClick or by a confirmed ClearProcessesClick.
        /// </summary>
        bool deleteModeEnabled;
        /// <summary>
        /// Backing field for PressedGestureCommand, created on first read.
        /// </summary>
        private ICommand _pressedCommand;
        /// <summary>
        /// Backing field for ReleasedGestureCommand, created on first read.
        /// </summary>
        private ICommand _releasedCommand;
        /// <summary>
        /// Incremented on each OnItem_Pinch call.
        /// </summary>
        private int numTimesCalled;

        //Variables
        MultiProcessListView MultiListView = new MultiProcessListView();
        /// <summary>
        /// Used for FindObjectWithID when AddProcessClick builds the label for a new tile; the
        /// constructor and OnAppearing replace it and reload the list.
        /// </summary>
        FenvanorObjectViewModels ObjectVM = new FenvanorObjectViewModels();
        /// <summary>
        /// Used for FindProcessWithID when AddProcessClick names a new tile; the constructor and
        /// OnAppearing replace it.
        /// </summary>
        FenvanorProcessViewModels ProcessVM = new FenvanorProcessViewModels();
        /// <summary>
        /// Used for FindResourceWithID when AddProcessClick builds the label for a new tile.
        /// </summary>
        FenvanorResourceViewModels ResourceVM = new FenvanorResourceViewModels();
        /// <summary>
        /// All processes loaded through ProcessVM.GetProcesss; initDictionaries fills
        /// Process_Picker from this list.
        /// </summary>
        ObservableCollection<FenvanorProcessViewModel> FenvanorProcesses = new ObservableCollection<FenvanorProcessViewModel>();
        ObservableCollection<FenvanorObjectViewModel> FenvanorObjects = new ObservableCollection<FenvanorObjectViewModel>();
        ObservableCollection<FenvanorResourceViewModel> FenvanorResources =new ObservableCollection<FenvanorResourceViewModel>();
        /// <summary>
        /// Records a new process–object link in AddProcessClick when the chosen object is not
        /// already related to the process.
        /// </summary>
        ProcessObjectRelationshipViewModels objrelVM = new ProcessObjectRelationshipViewModels();
        /// <summary>
        /// Records a new process–resource link in AddProcessClick when the chosen resource is not
        /// already related to the process.
        /// </summary>
        ProcessResourceRelationshipViewModels resrelVM = new ProcessResourceRelationshipViewModels();

        /// <summary>
        /// Static, so every instance of the page shares it and it outlives a single visit. It holds
        /// one data record per tile, newest at index 0, with the IDs, start and end times and
        /// duration. Index k here belongs to the row with ListID k in ProcessesGridVM;
        /// AddProcessClick and deleteProcesses keep the two lists aligned.
        /// </summary>
        public static ObservableCollection<FenvanorCollectedDataViewModel> ProcessesGrid =new ObservableCollection<FenvanorCollectedDataViewModel>();
        /// <summary>
        /// Display rows behind the tiles. Each row's ListID equals its index here and in
        /// ProcessesGrid, and also becomes its tile's StyleId, which is how the tap handlers find
        /// the row behind a tapped tile.
        /// </summary>
        public static ObservableCollection<MultiProcessListView> ProcessesGridVM = new ObservableCollection<MultiProcessListView>();

        //**************************************************************************
        //*                      MultipleProcessCollectionPage
        //**************************************************************************
        public MultipleProcessCollectionPage()
        {
            // Creates the named XAML controls (AddProcessDef, the pickers, fenvanorProcessGrid),
            // so it must run before any line below touches them.
            InitializeComponent();
            // The add handler stays attached only while delete mode is off. DeleteProcessDefClick
            // and ClearProcessesClick detach and reattach it as the mode changes.
            AddProcessDef.Clicked += AddProcessDefClick;
            
            
            //Create List of Process Definitions
            ProcessVM = new FenvanorProcessViewModels();
            // Loads the processes, objects and resources once here so the pickers and tile labels
            // have data; OnAppearing loads them again on each showing.
            FenvanorProcesses = ProcessVM.GetProcesss();

            ObjectVM = new FenvanorObjectViewModels();
            FenvanorObjects = ObjectVM.GetObjects();

            ResourceVM = new FenvanorResourceViewModels();
            FenvanorResources = ResourceVM.GetResources();

            // With no processes there is nothing to pick, so the user is asked to add one and the
            // page pops itself. noProcesses is async void and not awaited, so construction carries
            // on and builds the pickers and tiles before the alert is answered.
            if (FenvanorProcesses.Count == 0)
            {
                noProcesses();
            }

            // Must follow the loading above, because it fills Process_Picker from
            // FenvanorProcesses.
            initDictionaries();

            // Draws tiles from the static ProcessesGridVM, so rows added on an earlier visit to
            // the page show again.
            gridTiles = initGridTiles();

            this.Process_Picker.SelectedIndexChanged += Process_Picker_SelectedIndexChanged;

            // The page always starts in timing mode, even if the tiles were left in delete mode on
            // an earlier visit.
            deleteModeEnabled = false;
        }


        //************************************************************************************
        //*                       NoProcesses
        //************************************************************************************
        private async void noProcesses()
        {
            // Awaiting the alert means the page is popped only after the user taps "Ok".
            await DisplayAlert("Add Process", "Please add a process", "Ok");
            await Navigation.PopAsync();
        }

        //************************************************************************************
        //*                       DeleteProcesses
        //************************************************************************************
        async void deleteProcesses(Object sender, EventArgs e)
        {
            // The sender is the tapped tile grid, whose StyleId initGridTiles set to the row's
            // ListID.
            MultiProcessListView CurrentObject = ProcessesGridVM.First(obj => obj.ListID == int.Parse(((Grid)sender).StyleId));
            if (CurrentObject == null)
            {
                return;
            }

            // Nothing changes unless the user confirms with "Yes".
            bool answer = await DisplayAlert("Delete", "Delete " + CurrentObject.ProcessName + "?", "Yes", "Cancel");
            if (answer)
            {
                // Moves every later ListID down by one, so the remaining IDs stay 0..n-1 and match
                // their positions after the removal. CurrentObject's own ListID is not touched, so
                // it still holds the index to remove. Example: with IDs 0,1,2,3 and row 1 deleted,
                // rows 2 and 3 become 1 and 2.
                foreach (MultiProcessListView ListData in ProcessesGridVM)
                {
                    if (ListData.ListID > CurrentObject.ListID)
                    {
                        ListData.ListID--;
                    }
                }

                // Removes the data record at the same index, which keeps ProcessesGrid aligned
                // with ProcessesGridVM.
                ProcessesGrid.RemoveAt(CurrentObject.ListID);
  
                // Removing by reference drops the chosen row itself; its now-duplicated ListID is
                // no longer in the list.
                ProcessesGridVM.Remove(CurrentObject);
                // Redraws every tile so each StyleId carries the renumbered ListID.
                initGridTiles();
            }
        }

        //************************************************************************************
        //*                       Process_Picker_SelectedIndexChanged
        //************************************************************************************
        void Process_Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the picker has no selection.
            if (Process_Picker.SelectedIndex < 0)
            {
                return;
            }

            //Update Dictionary
            string approc = Process_Picker.Items[Process_Picker.SelectedIndex]; // SelectedIndex is a property of your component

            // The placeholder item resolves to null here.
            FenvanorProcessViewModel ProcessSel = processDict[approc];

        }



        //**************************************************************************
        //*                             onAppearing
        //**************************************************************************
        protected override void OnAppearing()
        {

            //Create List of Process Definitions
            ProcessVM = new FenvanorProcessViewModels();
            // Reloading on every appearance brings changes made while another page was on top,
            // such as the editor pushed by AddProcessDefClick, into the pickers.
            FenvanorProcesses = ProcessVM.GetProcesss();

            ObjectVM = new FenvanorObjectViewModels();
            FenvanorObjects = ObjectVM.GetObjects();

            ResourceVM = new FenvanorResourceViewModels();
            FenvanorResources = ResourceVM.GetResources();

            FenvanorProcesssVM = new FenvanorProcessViewModels();

            // Rebuilding the process picker sets its selection back to the "-Click to Add-"
            // placeholder.
            initDictionaries();
            this.Process_Picker.SelectedIndexChanged += Process_Picker_SelectedIndexChanged;

        }


        //******************************************************************
        //*                           AddProcessDefClick
        //******************************************************************
        public async void AddProcessDefClick(object sender, EventArgs e)
        {
            // Returning from this page raises OnAppearing, which reloads the picker lists.
            await Navigation.PushAsync(new EditProcessPropertiesPage(null));
        }


        //******************************************************************
        //*                           DeleteProcessDefClick
        //******************************************************************
        public void DeleteProcessDefClick(object sender, EventArgs e)
        {

            // Acts as a toggle: a press while delete mode is on leaves it and puts the buttons
            // back to their normal state.
            if (deleteModeEnabled)
            {
                deleteModeEnabled = false;
                AddProcess_Button.IsEnabled = true;
                DeleteProcess_Button.IsEnabled = true;

                DeleteProcessDef.Text = "";
                // DeleteProcessDef calls this handler only while delete mode is on, where it
                // serves as the "Done" button; blanking it and detaching the handler makes it
                // inert again.
                DeleteProcessDef.Clicked -= DeleteProcessDefClick;
                AddProcessDef.Text = "New Process";
                AddProcessDef.Clicked += AddProcessDefClick;

                // "Clear All" is offered only in delete mode.
                ClearProcesses.Text = "";
                ClearProcesses.Clicked -= ClearProcessesClick;

                // A full rebuild redraws every tile in the normal blue timing look.
                initGridTiles();
            }
            else
            {
                // Delete mode is entered only when at least one tile exists.
                if (ProcessesGridVM.Count > 0)
                {
                    deleteModeEnabled = true;
                    AddProcess_Button.IsEnabled = false;
                    DeleteProcess_Button.IsEnabled = false;

                    DeleteProcessDef.Text = "Done";
                    // While delete mode is on, DeleteProcessDef becomes a "Done" button that
                    // routes back here. AddProcessDef is blanked and unwired so a press adds
                    // nothing.
                    DeleteProcessDef.Clicked += DeleteProcessDefClick;
                    AddProcessDef.Text = "";
                    AddProcessDef.Clicked -= AddProcessDefClick;

                    ClearProcesses.Text = "Clear All";
                    ClearProcesses.Clicked += ClearProcessesClick;

                    // Restyles each existing tile in place instead of rebuilding, finding each
                    // tile by the StyleId that matches the row's ListID.
                    for (int i = 0; i < ProcessesGridVM.Count; i++)
                    {
                        Grid parentGrid = (Grid)fenvanorProcessGrid.Children[fenvanorProcessGrid.Children.IndexOf(fenvanorProcessGrid.Children.First(view => (view.StyleId.Equals(ProcessesGridVM[i].ListID.ToString()))))];
                        // The first child with a non-null StyleId is the inner time grid, because
                        // the name and detail labels added in initGridTiles carry no StyleId.
                        Grid gridChild = (Grid)parentGrid.Children.First(view => (view.StyleId != null));

                        // Child 0 is the process-name label. After removing it, fresh name and
                        // detail labels are added with black text, since deleteModeEnabled is
                        // already true here.
                        parentGrid.Children.RemoveAt(0);
                        parentGrid.Children.Add(new Label { Text = ProcessesGridVM[i].ProcessName, FontSize = 18, TextColor = (deleteModeEnabled ? Color.Black : Color.White) }, 0, 0);

                        // Builds the detail text as "object," followed by the resource, leaving
                        // out any empty part. Example: object "Cup" and no resource gives "Cup,".
                        string label = String.IsNullOrEmpty(ProcessesGridVM[i].ObjectName) ? "" : ProcessesGridVM[i].ObjectName + ",";
                        label += String.IsNullOrEmpty(ProcessesGridVM[i].ResourceName) ? "" : ProcessesGridVM[i].ResourceName;
                        parentGrid.Children.Add(new Label { Text = label, FontSize = 14, TextColor = (deleteModeEnabled ? Color.Black : Color.White) }, 0, 1);

                        // Removes from the end so the removals do not shift the indexes still to
                        // be visited.
                        for (int j = gridChild.Children.Count - 1; j >= 0; j--)
                        {
                            gridChild.Children.RemoveAt(j);
                        }

                        // After the removal and the two additions, the children are the old detail
                        // label, the inner grid and the two new labels, so index 1 is the inner
                        // grid.
                        if (parentGrid.Children.Count > 0)
                        {
                            Grid childGrid = (Grid)parentGrid.Children[1];
                            for (int j = childGrid.Children.Count - 1; j >= 0; j--)
                            {
                                childGrid.Children.RemoveAt(j);
                            }
                        }

                        // Matches the yellow "Tap to Delete" look that initGridTiles gives tiles
                        // while delete mode is on.
                        parentGrid.BackgroundColor = Color.Yellow;
                        gridChild.BackgroundColor = Color.Yellow;
                        gridChild.Children.Add(new Label { Text = "Tap to Delete", TextColor = Color.Black }, 0, 0);

                    }
                }
            }
        }

        //*************************************************************
        //*                    ClearAllGridData
        //*************************************************************
        public string ClearAllGridData()
        {
            // Empties both static lists together so they stay aligned. It does not redraw the
            // tiles, and the returned string is always empty.
            string ret = String.Empty;

            ProcessesGrid.Clear();
  
            ProcessesGridVM.Clear();

            return ret;
        }

        //******************************************************************
        //*                         ClearProcessesClick
        //******************************************************************
        public async void ClearProcessesClick(object sender, EventArgs e)
        {
            // The lists are only cleared after the user confirms.
            bool answer = await DisplayAlert("Delete", "Clear all processes?", "Yes", "Cancel");

            if (answer)
            {
                // Clears the data records and the display rows together, keeping their indexes
                // aligned at zero length.
                ProcessesGrid.Clear();

                ProcessesGridVM.Clear();

                // Leaves delete mode the same way DeleteProcessDefClick's exit path does,
                // restoring the buttons and their handlers.
                this.deleteModeEnabled = false;

                DeleteProcessDef.Text = "";
                DeleteProcessDef.Clicked -= DeleteProcessDefClick;
                AddProcessDef.Text = "New Process";
                AddProcessDef.Clicked += AddProcessDefClick;

                ClearProcesses.Text = "";
                ClearProcesses.Clicked -= ClearProcessesClick;

                AddProcess_Button.IsEnabled = true;
                DeleteProcess_Button.IsEnabled = true;

                // Redraws with an empty ProcessesGridVM, which leaves the tile grid blank.
                initGridTiles();
            }
        }

        //******************************************************************
        //*                           AddProcessClick
        //******************************************************************
        public async void AddProcessClick(object sender, EventArgs e)
        {
            // -1 means no process has been chosen.
            if (Process_Picker.SelectedIndex < 0)
            {
                await DisplayAlert("Add Sequence", "Please Select a Process", "Ok");
                return;
            }

            //Update Dictionary
            string approc = Process_Picker.Items[Process_Picker.SelectedIndex]; // SelectedIndex is a property of your component

            // The "-Click to Add-" placeholder resolves to null, which the check below reports as
            // no selection.
            FenvanorProcessViewModel ProcessSel = processDict[approc];

            //Reset Process Picker (used to bypass apparent bug)
            processDict["-Click to Add-"] = null;

            // Catches the placeholder entry, which maps to null.
            if (ProcessSel == null)
            {
                await DisplayAlert("Add Sequence", "Please Select a Process", "Ok");
                return;
            }

            // Starts true and turns false if the chosen object's name already appears among the
            // process's related objects. A new link is written only while it stays true, so names
            // already linked are not linked again.
            bool related_object = true;
            ProcessObjectRelationshipViewModels pvm = new ProcessObjectRelationshipViewModels();
            ObservableCollection<FenvanorObjectViewModel> relatedObjects = new ObservableCollection<FenvanorObjectViewModel>();

            bool related_resource = true;
            ProcessResourceRelationshipViewModels r_p_rel_vm = new ProcessResourceRelationshipViewModels();
            ObservableCollection<FenvanorResourceViewModel> relatedResources = new ObservableCollection<FenvanorResourceViewModel>();

            ObservableCollection<MultiProcessListView> newList = new ObservableCollection<MultiProcessListView>();
            FenvanorCollectedDataViewModel newGridData = new FenvanorCollectedDataViewModel();

            FenvanorObjectViewModel ObjectSel = null;
            // Index 0 of Object_Picker is "None", which maps to null, so choosing it leaves
            // ObjectSel null and ObjectID unassigned.
            if (Object_Picker.SelectedIndex > -1)
            {
                ObjectSel = objectDict[Object_Picker.Items[Object_Picker.SelectedIndex]];
            }

            newGridData.ProcessID = ProcessSel.Id;

            if (ObjectSel != null)
            {
                // Resolves the same process as ProcessSel, from the same picker item.
                FenvanorProcessViewModel ProcessSelected = processDict[Process_Picker.Items[Process_Picker.SelectedIndex]];
                relatedObjects = pvm.GetRelatedObjects(ProcessSelected.Id);

                foreach (FenvanorObjectViewModel sobj in relatedObjects)
                {
                    // String.Compare returning 0 means the two names are equal under the current
                    // culture's comparison.
                    if (String.Compare(ObjectSel.Name, sobj.Name) == 0)
                    {
                        related_object = false;
                    }
                }

                newGridData.ObjectID = ObjectSel.Id;

                if (related_object == true)
                {
                    // Goes through the page-level objrelVM rather than the local pvm used for the
                    // lookup.
                    objrelVM.AddRelatedObject(ProcessSelected.Id, ObjectSel.Id);
                }
            }

            FenvanorResourceViewModel ResourceSel = null;
            // Index 0 of Resource_Picker is "None", which maps to null, so choosing it leaves
            // ResourceID unassigned.
            if (Resource_Picker.SelectedIndex > -1)
            {
                ResourceSel = resourceDict[Resource_Picker.Items[Resource_Picker.SelectedIndex]];
            }

            if (ResourceSel != null)
            {
                FenvanorProcessViewModel ProcessSelected = processDict[Process_Picker.Items[Process_Picker.SelectedIndex]];
                relatedResources = r_p_rel_vm.GetRelatedResources(ProcessSelected.Id);

                foreach (FenvanorResourceViewModel sres in relatedResources)
                {
                    // Works like the object check: an exact name match among the related resources
                    // means the link already exists.
                    if (String.Compare(ResourceSel.Name, sres.Name) == 0)
                    {
                        related_resource = false;
                    }
                }

                newGridData.ResourceID = ResourceSel.Id;

                if (related_resource == true)
                {
                    resrelVM.AddRelatedResource(ProcessSelected.Id, ResourceSel.Id);
                }
            }

            // The newest record goes to the front, so every older record moves up one index. All
            // ListIDs are therefore rebuilt below.
            ProcessesGrid.Insert(0, newGridData);

            // Rebuilds the display rows to match the shifted records. Index 0 is built fresh from
            // ID lookups, and each later index i copies its display fields from old row i-1, which
            // described that record before the insert. Example: old rows A(0), B(1) plus new N
            // give N(0), A(1), B(2).
            int i = 0;
            foreach (FenvanorCollectedDataViewModel DataSaved in ProcessesGrid)
            {
                MultiListView = new MultiProcessListView();
                if (i == 0)
                {
                    //Add Process Entries to Grid
                    String process_name = ProcessVM.FindProcessWithID(DataSaved.ProcessID).Name;
                    // Names longer than 16 characters are cut to their first 15, while a
                    // 16-character name is kept whole. Example: a 20-character name becomes 15
                    // characters.
                    if (process_name.Length > 16)
                    {
                        process_name = process_name.Substring(0, 15);
                    }
                    MultiListView.ProcessName = process_name;

                    // A ResourceID of 0 is read as no resource, so the label part stays empty.
                    if (DataSaved.ResourceID != 0)
                    {
                        process_name = ResourceVM.FindResourceWithID(DataSaved.ResourceID).Name;
                        if (process_name.Length > 16)
                        {
                            process_name = process_name.Substring(0, 15);
                        }
                        MultiListView.ResourceName = process_name;
                    }

                    // An ObjectID of 0 is read as no object.
                    if (DataSaved.ObjectID != 0)
                    {
                        process_name = ObjectVM.FindObjectWithID(DataSaved.ObjectID).Name;
                        if (process_name.Length > 16)
                        {
                            process_name = process_name.Substring(0, 15);
                        }
                        MultiListView.ObjectName = process_name;
                    }

                    // A default DateTime has Year 1, which initGridTiles and UpdateGridTile read
                    // as "not started". An equal EndTime is not later than it, so no end time is
                    // shown.
                    MultiListView.StartTime = new DateTime();
                    MultiListView.EndTime = new DateTime();
                    MultiListView.duration = 0;
                    // Together with the collapsed visibilities and Reset set to true, this marks
                    // the row as ready. OnItem_Clicked treats a collapsed start or a set Reset as
                    // "the next tap starts timing".
                    MultiListView.Color = Color.Navy;
                    MultiListView.StartVisibility = "Collapsed";
                    MultiListView.EndVisibility = "Collapsed";
                    MultiListView.Reset = true;
                    MultiListView.ListID = i;
                    
                }
                else
                {
                    MultiListView.ProcessName = ProcessesGridVM[i - 1].ProcessName;
                    MultiListView.ObjectName = ProcessesGridVM[i - 1].ObjectName;
                    MultiListView.ResourceName = ProcessesGridVM[i - 1].ResourceName;
                    // Times and duration come from the shifted record, so a tile that was already
                    // timed keeps its start and end after the insert.
                    MultiListView.StartTime = DataSaved.StartTime;
                    MultiListView.EndTime = DataSaved.EndTime;
                    MultiListView.duration = DataSaved.Duration;
                    MultiListView.Color = ProcessesGridVM[i - 1].Color;
                    MultiListView.StartVisibility = ProcessesGridVM[i - 1].StartVisibility;
                    MultiListView.EndVisibility = ProcessesGridVM[i - 1].EndVisibility;
                    MultiListView.Reset = ProcessesGridVM[i - 1].Reset;
                    MultiListView.ListID = i;

                }
                i++;
                // i has already been incremented, so i - 1 is the current position and rows are
                // added in record order.
                newList.Insert(i - 1, MultiListView);
            }

            // Replaces the static reference with the new collection, so only code that reads
            // ProcessesGridVM afterwards sees the rebuilt rows.
            ProcessesGridVM = newList;
            initGridTiles();

        }

        //******************************************************************
        //*                         onProcessSelectChanged
        //******************************************************************
        void onProcessSelectChanged(object sender, EventArgs e)
        {
            // Returns when nothing is selected (index -1).
            if (Process_Picker.SelectedIndex < 0)
            {
                return;
            }

            //Update Dictionary
            string approc = Process_Picker.Items[Process_Picker.SelectedIndex]; // SelectedIndex is a property of your component

            // The "-Click to Add-" placeholder maps to null and is stopped by the check below.
            FenvanorProcessViewModel ProcessSel = processDict[approc];

            if (ProcessSel == null)
            {
                return;
            }

            if (approc == "-Tap to Add-")
            {
                return;
            }

            ObservableCollection<FenvanorObjectViewModel> relatedObjects = new ObservableCollection<FenvanorObjectViewModel>();
            ProcessObjectRelationshipViewModels pvm = new ProcessObjectRelationshipViewModels();
            ProcessResourceRelationshipViewModels r_p_rel_vm = new ProcessResourceRelationshipViewModels();
            ObservableCollection<FenvanorResourceViewModel> relatedResources = new ObservableCollection<FenvanorResourceViewModel>();

            // Loads what is already linked to the chosen process and refills the object and
            // resource pickers, so after a process change they offer only linked items plus
            // "None".
            relatedResources = r_p_rel_vm.GetRelatedResources(ProcessSel.Id);
            relatedObjects = pvm.GetRelatedObjects(ProcessSel.Id);

            this.updateRelatedDictionaries(relatedResources, relatedObjects);

        }

        //**************************************************************************
        //*                          PressedGestureCommand
        //**************************************************************************
        public ICommand PressedGestureCommand
        {
            // Creates a command whose action does nothing the first time it is read, and returns
            // that same instance on every later read.
            get
            {
                if (_pressedCommand == null)
                {
                    _pressedCommand = new Command(parameter => { });
                }

                return _pressedCommand;
            }

            set
            {
                // The assigned value is never stored; an existing command is only swapped for
                // another new no-op command.
                if (_pressedCommand != null)
                {
                    _pressedCommand = new Command(parameter => { });
                }
            }
        }
        //**************************************************************************
        //*                          ReleasedGestureCommand
        //**************************************************************************
        public ICommand ReleasedGestureCommand
        {
            // Lazily creates and then reuses a do-nothing command, in the same way as
            // PressedGestureCommand.
            get
            {
                if (_releasedCommand == null)
                {
                    _releasedCommand = new Command(parameter => { });
                }

                return _releasedCommand;
            }

            set
            {
                if (_releasedCommand != null)
                {
                    _releasedCommand = new Command(parameter => { });
                }
            }
        }

        //********************************************************
        //*                   OnItem_Pinch
        //********************************************************
        void OnItem_Pinch(Object sender, EventArgs e)
        {
            numTimesCalled++;

            //Variables
            MultiProcessListView CurrentList = null;

            // The sender's StyleId is the row's ListID, which is how the tile maps to its row.
            CurrentList = ProcessesGridVM.First(obj => obj.ListID == int.Parse(((Grid)sender).StyleId));

            if (CurrentList == null)
            {
                return;
            }

            // Flips Reset according to the row's state: a collapsed start or a set Reset clears
            // it, and otherwise it is set. Both branches then go on to the delete prompt. With
            // aligned ListIDs, CurrentList and ProcessesGridVM[ListID] are the same row.
            if ((String.Compare(CurrentList.StartVisibility, "Collapsed") == 0) || (CurrentList.Reset == true))
            {
                CurrentList.Reset = false;
                ProcessesGridVM[CurrentList.ListID].Reset = false;

                deleteProcesses(sender, e);

                return;
            }
            else
            {
                CurrentList.Reset = true;
                ProcessesGridVM[CurrentList.ListID].Reset = true;
                deleteProcesses(sender, e);
            }
        }

        //********************************************************
        //*                   OnItem_Clicked
        //********************************************************
        void OnItem_Clicked(Object sender, EventArgs e)
        {
            //Variables
            MultiProcessListView CurrentList = null;
            FenvanorCollectedDataViewModel CurrentData = new FenvanorCollectedDataViewModel();

            // Finds the row behind the tapped tile by parsing the tile's StyleId, which holds the
            // row's ListID.
            CurrentList = ProcessesGridVM.First(obj => obj.ListID == int.Parse(((Grid)sender).StyleId));

            if (CurrentList == null)
            {
                return;
            }

            // In delete mode a tap asks to delete the tile instead of timing it.
            if (deleteModeEnabled)
            {
                deleteProcesses(sender, e);
            }
            else if ((String.Compare(CurrentList.StartVisibility, "Collapsed") == 0) || (CurrentList.Reset == true))
            {
                // First tap, or the first tap after a finished run: it stamps a start time, zeroes
                // the duration and clears Reset so the next tap ends the run. The green colour and
                // visible start mark the row as running, and the matching ProcessesGrid record
                // gets the start time too.
                CurrentList.StartTime = DateTime.Now;
                CurrentList.duration = 0;
                CurrentList.Reset = false;

                ProcessesGridVM[CurrentList.ListID].StartTime = DateTime.Now;
                ProcessesGridVM[CurrentList.ListID].duration = 0;
                ProcessesGridVM[CurrentList.ListID].Color = Color.Green;
                ProcessesGridVM[CurrentList.ListID].StartVisibility = "Visible";
                ProcessesGridVM[CurrentList.ListID].EndVisibility = "Collapsed";
                ProcessesGridVM[CurrentList.ListID].Reset = false;


                // ListID doubles as the index into ProcessesGrid, which relies on the two lists
                // staying aligned.
                ProcessesGrid[CurrentList.ListID].StartTime = DateTime.Now;
                ProcessesGrid[CurrentList.ListID].Duration = 0;
            }
            else
            {
                // Second tap: it stamps the end and stores the elapsed seconds. Example: a start
                // at 10:00:00 and an end at 10:01:30 give a duration of 90. Setting Reset to true
                // means the next tap starts a new run on the same tile.
                CurrentList.EndTime = DateTime.Now;
                TimeSpan TotalTime = CurrentList.EndTime - CurrentList.StartTime;

                CurrentList.duration = (float)TotalTime.TotalSeconds;
                CurrentList.Reset = true;

                // DateTime.Now is read again here, so this end stamp can differ by a few ticks
                // from CurrentList.EndTime, which the duration was computed from.
                ProcessesGridVM[CurrentList.ListID].EndTime = DateTime.Now;
                ProcessesGridVM[CurrentList.ListID].duration = (float)TotalTime.TotalSeconds;
                ProcessesGridVM[CurrentList.ListID].Color = Color.Red;
                ProcessesGridVM[CurrentList.ListID].EndVisibility = "Visible";
                ProcessesGridVM[CurrentList.ListID].Reset = true;

                ProcessesGrid[CurrentList.ListID].EndTime = DateTime.Now;
                ProcessesGrid[CurrentList.ListID].Duration = (float)TotalTime.TotalSeconds;
                // Copies the record's fields into a fresh object, so the saved data is separate
                // from the in-memory list entry. SequenceID is fixed at 0.
                CurrentData.ProcessID = ProcessesGrid[CurrentList.ListID].ProcessID;
                CurrentData.ResourceID = ProcessesGrid[CurrentList.ListID].ResourceID;
                CurrentData.ObjectID = ProcessesGrid[CurrentList.ListID].ObjectID;
                CurrentData.StartTime = ProcessesGrid[CurrentList.ListID].StartTime;
                CurrentData.EndTime = ProcessesGrid[CurrentList.ListID].EndTime;
                CurrentData.Duration = ProcessesGrid[CurrentList.ListID].Duration;
                CurrentData.SequenceID = 0;

                //Save CurrData to Database 
                CurrentData.SaveFenvanorCollectedData(CurrentData);
            }

            // Updates only the tapped tile instead of redrawing the whole grid.
            UpdateGridTile(CurrentList);

        }

        //********************************************************
        //*                   UpdateGridTiles
        //********************************************************
        void UpdateGridTile(MultiProcessListView obj)
        {
            // Finds the tile whose StyleId equals the row's ListID.
            int selectedViewIndex = fenvanorProcessGrid.Children.IndexOf(fenvanorProcessGrid.Children.First(view => (view.StyleId.Equals(obj.ListID.ToString()))));
            Grid parentGrid = (Grid)fenvanorProcessGrid.Children[selectedViewIndex];
            // The inner time grid is the first child of the tile that carries a StyleId.
            Grid grid = (Grid)parentGrid.Children.First(view => (view.StyleId != null));
            String LabelString = "";
            String s = "";

            // Delete-mode tiles have no StartLBL or EndLBL labels, so nothing is updated while
            // that mode is on.
            if (!deleteModeEnabled)
            {
                // Year 1 is the default DateTime, meaning the row has not been started.
                if (obj.StartTime.Year != 1)
                {
                    grid.BackgroundColor = Color.Green;
                    LabelString = "Start: " + obj.StartTime;
                    ((Label)grid.Children.First(view => (view.StyleId.Equals("StartLBL")))).Text = LabelString;
                    ((Label)grid.Children.First(view => (view.StyleId.Equals("StartLBL")))).FontSize = 10;
                    // A new start blanks any end label left over from the previous run.
                    for (int i = 0; i < grid.Children.Count; i++)
                    {
                        if (grid.Children[i].StyleId.Equals("EndLBL"))
                        {
                            ((Label)grid.Children[i]).Text = "";
                        }
                    }
                }

                // The end is shown only when it is later than the start. After a restart the old
                // EndTime is earlier than the new StartTime, so the tile stays green until the run
                // ends.
                if (obj.EndTime > obj.StartTime)
                {
                    grid.BackgroundColor = Color.Red;
                    s = "End:   " + obj.EndTime;
                    ((Label)grid.Children.First(view => (view.StyleId.Equals("EndLBL")))).Text = s;
                }
            }
        }

        //********************************************************
        //*                   DeleteGridTiles
        //********************************************************
        private Dictionary<string, Grid> deleteGridTiles()
        {
            // Empties the tile grid and returns an empty map, but leaves any extra row definitions
            // in place.
            fenvanorProcessGrid.Children.Clear();
            return new Dictionary<string, Grid>();
        }
        //********************************************************
        //*                   InitGridTiles
        //********************************************************
        private Dictionary<string, Grid> initGridTiles()
        {
            fenvanorProcessGrid.Children.Clear();
            // Rows added after the page's first three are dropped too, so a rebuild adds only those it needs.
            while (fenvanorProcessGrid.RowDefinitions.Count > 3) fenvanorProcessGrid.RowDefinitions.RemoveAt(3);
            // Maps each ListID string to its outer tile grid.
            Dictionary<string, Grid> tiles = new Dictionary<string, Grid>();
            int row = 0;
            int i = 0;
            // Places tile i in column i % 3 and row i / 3. Example: i = 4 goes to column 1, row 1;
            // i = 9 goes to column 0, row 3.
            foreach (MultiProcessListView objData in ProcessesGridVM)
            {
                Grid parentGrid = new Grid();
                parentGrid.HeightRequest = 125;
                parentGrid.WidthRequest = 50;
                parentGrid.Padding = 5;
                // Blue in timing mode and yellow in delete mode, matching the label colours set
                // below.
                parentGrid.BackgroundColor = (deleteModeEnabled ? Color.Yellow : Color.Blue);
                parentGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
                parentGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
                parentGrid.RowDefinitions.Add(new RowDefinition { Height = 70 });

                String label = String.IsNullOrEmpty(objData.ObjectName) ? "" : objData.ObjectName + ",";
                label += String.IsNullOrEmpty(objData.ResourceName) ? "" : objData.ResourceName;
                // The fourth row is 100 high when the detail label is longer than the process
                // name, and 50 otherwise. Example: "Cup,Oven" (8 characters) beside "Mix" (3)
                // gives 100.
                int labelMaxWidth = label.Length > objData.ProcessName.Length ? 100 : 50;
                parentGrid.RowDefinitions.Add(new RowDefinition { Height = labelMaxWidth });
                parentGrid.Children.Add(new Label { Text = objData.ProcessName, FontSize = 18, TextColor = (deleteModeEnabled ? Color.Black : Color.White) }, 0, 0);
                parentGrid.Children.Add(new Label { Text = label, FontSize = 14, TextColor = (deleteModeEnabled ? Color.Black : Color.White) }, 0, 1);

                parentGrid.RowSpacing = 5;

                //Child grid will handle the location based text boxes.
                Grid gridChild = new Grid();
                gridChild.Padding = 5;
                gridChild.RowSpacing = 5;
                gridChild.WidthRequest = 50;

                string endLabel = "";
                gridChild.BackgroundColor = (deleteModeEnabled ? Color.Yellow : Color.Blue);
                gridChild.RowDefinitions.Add(new RowDefinition { Height = 30 });

                // In timing mode the inner grid shows "Tap to Start", then the start time on a
                // green background once started, then an extra row with the end time on red once
                // ended. The StartLBL and EndLBL StyleIds are what UpdateGridTile looks for.
                if (!deleteModeEnabled)
                {
                    Label startTime = new Label { Text = "Tap to Start", StyleId = "StartLBL", TextColor = Color.White };

                    if (objData.StartTime.Year != 1)
                    {
                        gridChild.BackgroundColor = Color.Green;
                        startTime.FontSize = 10;
                        startTime.Text = "Start: " + objData.StartTime;
                    }
                    if (objData.EndTime > objData.StartTime)
                    {
                        gridChild.RowDefinitions.Add(new RowDefinition { Height = 30 });
                        gridChild.BackgroundColor = Color.Red;
                        endLabel = "End:   " + objData.EndTime;
                    }
                    gridChild.Children.Add(startTime, 0, 0);
                    gridChild.Children.Add(new Label { Text = endLabel, StyleId = "EndLBL", TextColor = Color.White, FontSize = 10 }, 0, 1);
                }
                else
                {
                    // Delete mode shows only this label, which is why UpdateGridTile skips tiles
                    // while that mode is on.
                    gridChild.Children.Add(new Label { Text = "Tap to Delete", TextColor = Color.Black }, 0, 0);
                }

                // Both grids carry the ListID. The tap handlers parse it from the sender, and
                // DeleteProcessDefClick finds the inner grid as the child with a StyleId.
                parentGrid.StyleId = gridChild.StyleId = objData.ListID.ToString();
                parentGrid.Children.Add(gridChild, 0, 2);

                // A single recognizer serves both the outer and the inner grid, so a tap on either
                // reaches OnItem_Clicked.
                var tapGestureRecognizer = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
                tapGestureRecognizer.Tapped += OnItem_Clicked;
                parentGrid.GestureRecognizers.Add(tapGestureRecognizer);
                gridChild.GestureRecognizers.Add(tapGestureRecognizer);

                // Dictionary.Add throws on a repeated key, so the ListIDs must be unique.
                tiles.Add(objData.ListID.ToString(), parentGrid);

                // Rows 0 to 2 already exist, so a row definition is added only when the first tile
                // of row 3 or a later row is placed.
                if ((row >= 3) && (i % 3 == 0))
                {
                    fenvanorProcessGrid.RowDefinitions.Add(new RowDefinition());
                }
                fenvanorProcessGrid.Children.Add(parentGrid, i % 3, row);
                i++;
                row = i / 3;
            }

            return tiles;
        }

        //********************************************************
        //*                   CreateGridTiles
        //********************************************************
        private Dictionary<string, Grid> CreateGridTiles()
        {
            // Lays out one tile per process from FenvanorProcesss, three per row like
            // initGridTiles, showing its name, Id and description. Each tile is keyed and
            // StyleId-tagged by the process Id.
            Dictionary<string, Grid> tiles = new Dictionary<string, Grid>();

            fenvanorProcessGrid.Children.Clear();
            while (fenvanorProcessGrid.RowDefinitions.Count > 3) fenvanorProcessGrid.RowDefinitions.RemoveAt(3);

            int row = 0;
            int i = 0;
            foreach (FenvanorProcessViewModel objData in FenvanorProcesss)
            {

                Grid grid = new Grid();
                grid.BackgroundColor = Color.Blue;
                grid.Padding = 5;

                grid.StyleId = objData.Id.ToString();
                grid.Children.Add(new Label { Text = objData.Name, TextColor = Color.White }, 0, 0);
                grid.Children.Add(new Label { Text = objData.Id.ToString(), TextColor = Color.White }, 0, 1);
                grid.Children.Add(new Label { Text = objData.Description, TextColor = Color.White }, 0, 2);

                var tapGestureRecognizer = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
                tapGestureRecognizer.Tapped += OnItem_Clicked;
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                tiles.Add(objData.Id.ToString(), grid);

                // Adds a row definition only when a new row beyond the first three begins.
                if ((row >= 3) && (i % 3 == 0))
                {
                    fenvanorProcessGrid.RowDefinitions.Add(new RowDefinition());
                }
                fenvanorProcessGrid.Children.Add(grid, i % 3, row);
                i++;
                row = i / 3;
            }

            return tiles;
        }
        //**************************************************************************
        //*                          updateRelatedDictionaries
        //**************************************************************************
        void updateRelatedDictionaries(ObservableCollection<FenvanorResourceViewModel> resources, ObservableCollection<FenvanorObjectViewModel> objects)
        {
            // Refills both pickers with "None" first, mapped to null, and selects it, so the
            // default is no object and no resource. Dictionary.Add throws if two items share a
            // name or an item is itself named "None".
            Object_Picker.Items.Clear();
            objectDict = new Dictionary<string, FenvanorObjectViewModel>();
            objectDict.Add("None", null);
            Object_Picker.Items.Add("None");
            foreach (FenvanorObjectViewModel objvm in objects)
            {
                objectDict.Add(objvm.Name, objvm);
                Object_Picker.Items.Add(objvm.Name);
            }
            Object_Picker.SelectedIndex = 0;

            Resource_Picker.Items.Clear();
            resourceDict = new Dictionary<string, FenvanorResourceViewModel>();
            resourceDict.Add("None", null);
            Resource_Picker.Items.Add("None");
            foreach (FenvanorResourceViewModel resvm in resources)
            {
                resourceDict.Add(resvm.Name, resvm);
                Resource_Picker.Items.Add(resvm.Name);
            }
            Resource_Picker.SelectedIndex = 0;
        }

        //**************************************************************************
        //*                          initDictionaries
        //**************************************************************************
        void initDictionaries()
        {
            // Puts "-Click to Add-" first, mapped to null, and selects it, so AddProcessClick sees
            // no process until the user picks one. A process named the same as another, or as the
            // placeholder, would make Dictionary.Add throw.
            Process_Picker.Items.Clear();
            processDict = new Dictionary<string, FenvanorProcessViewModel>();
            processDict.Add("-Click to Add-", null);
            Process_Picker.Items.Add("-Click to Add-");
            foreach (FenvanorProcessViewModel sp in FenvanorProcesses)
            {
                processDict.Add(sp.Name, sp);
                Process_Picker.Items.Add(sp.Name);
            }
            Process_Picker.SelectedIndex = 0;
        }
    }
}
