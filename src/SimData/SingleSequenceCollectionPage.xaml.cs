/*
 * Lets a user pick a stored sequence and time its steps one by one, saving one collected-data
 * record per step. Choosing a sequence loads its steps, builds parallel display rows, gathers the
 * distinct processes, objects and resources they use and fills the current-step pickers; the
 * pickers map displayed names back to models through name-keyed dictionaries rebuilt with each
 * fill. Start and Stop stamp the shared start and end times, and Add reads the pickers and times
 * into a record, saves it, advances the shared step index and redraws the completed list newest
 * first. Add does nothing until a sequence is selected, since selection creates the
 * completed-record collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SimData.ViewModels;

namespace SimData
{
    public partial class SingleSequenceCollectionPage : ContentPage
    {
        /// <summary>
        /// Steps of the selected sequence, indexed by currentstep in step with ListViewCollection,
        /// which holds one display row per entry.
        /// </summary>
        ObservableCollection<FenvanorSequenceStepViewModel> SequenceSteps;
        /// <summary>
        /// Every sequence, loaded once in the constructor; the source of the sequence picker and
        /// sequencesDict.
        /// </summary>
        ObservableCollection<FenvanorSequenceViewModel> FenvanorSequences;

        /// <summary>
        /// View models created with the page; the name lookups by ID and the full object and
        /// resource lists all go through these.
        /// </summary>
        private FenvanorSequenceStepViewModels SequenceStepVM = new FenvanorSequenceStepViewModels();
        private FenvanorObjectViewModels ObjectVM = new FenvanorObjectViewModels();
        private FenvanorProcessViewModels ProcessVM = new FenvanorProcessViewModels();
        private FenvanorResourceViewModels ResourceVM = new FenvanorResourceViewModels();
        private FenvanorSequenceViewModels FenvanorSequenceVM;
        /// <summary>
        /// Reused as a scratch row; each loop assigns a fresh instance before filling it.
        /// </summary>
        private SequenceStepListViewModel listviewmodel = new SequenceStepListViewModel();

        /// <summary>
        /// Index of the step being timed, into both SequenceSteps and ListViewCollection; reset to
        /// 0 on each sequence selection and never moved past the last step.
        /// </summary>
        private int currentstep;
        /// <summary>
        /// Shared stamps set by Start, Stop and each Add; whenever EndTimeCapt is not after
        /// StartTimeCapt, Add treats the step as still running and ends it at the moment of the
        /// click.
        /// </summary>
        private DateTime StartTimeCapt, EndTimeCapt;
        /// <summary>
        /// Display rows for the selected sequence's planned steps, one per entry of SequenceSteps.
        /// </summary>
        ObservableCollection<SequenceStepListViewModel> ListViewCollection = new ObservableCollection<SequenceStepListViewModel>();
        /// <summary>
        /// Scratch list of display rows for completed records; each Add fills it, hands it to the
        /// list view and then replaces the field with a fresh empty collection.
        /// </summary>
        ObservableCollection<SequenceStepListViewModel> StepsCompletedVM = new ObservableCollection<SequenceStepListViewModel>();
        /// <summary>
        /// Records saved for the selected sequence during this visit, newest first; null until a
        /// sequence is selected.
        /// </summary>
        ObservableCollection<FenvanorCollectedDataViewModel> StepsCompleted;
        /// <summary>
        /// Distinct processes, objects and resources used by the selected sequence's steps;
        /// SequenceProcesses is always the source of the process picker.
        /// </summary>
        ObservableCollection<FenvanorProcessViewModel> SequenceProcesses = new ObservableCollection<FenvanorProcessViewModel>();
        ObservableCollection<FenvanorObjectViewModel> SequenceObjects = new ObservableCollection<FenvanorObjectViewModel>();
        ObservableCollection<FenvanorResourceViewModel> SequenceResources = new ObservableCollection<FenvanorResourceViewModel>();
        /// <summary>
        /// These map the text shown in each picker back to its model; Dictionary.Add throws on a
        /// repeated key, so names must be unique within each list.
        /// </summary>
        private Dictionary<string, FenvanorSequenceViewModel> sequencesDict;
        /// <summary>
        /// Completed records by Id, filled only by InitializeStepsListView.
        /// </summary>
        private Dictionary<int, FenvanorCollectedDataViewModel> StepsDict;
        private Dictionary<string, FenvanorProcessViewModel> sequenceProcessesDict;
        private Dictionary<string, FenvanorObjectViewModel> sequenceObjectsDict;
        private Dictionary<string, FenvanorResourceViewModel> sequenceResourcesDict;
        /// <summary>
        /// Give the objects and resources related to a process, used to narrow the current-step
        /// pickers.
        /// </summary>
        private ProcessObjectRelationshipViewModels objrelVM = new ProcessObjectRelationshipViewModels();
        private ProcessResourceRelationshipViewModels resrelVM = new ProcessResourceRelationshipViewModels();

        public SingleSequenceCollectionPage()
        {
            InitializeComponent();

            Open_Button.Clicked += OpenButtonClick;
            Save_Button.Clicked += SaveButtonClick;
            // The sequences must be loaded before InitializesequencePicker reads them.
            FenvanorSequenceVM = new FenvanorSequenceViewModels();
            FenvanorSequences = FenvanorSequenceVM.GetSequences();
            InitializesequencePicker();
            // Timing stays disabled until a sequence is chosen; the selection handler enables
            // these buttons.
            Start_Button.IsEnabled = false;
            Stop_Button.IsEnabled = false;
            AddToSequence_Button.IsEnabled = false;
        }
        public void OpenButtonClick(object sender, EventArgs e)
        {
        }

        public void SaveButtonClick(object sender, EventArgs e)
        {
        }

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Update the Sequence step list using the inherited variable from the selected sequence
        /// </summary>
        private void SequencePickerSelectionChangeHandler(object sender, EventArgs e)
        {
            // An unselected or cleared picker reports -1; nothing is loaded then.
            if (Sequence_Picker.SelectedIndex < 0)
            {
                return;
            }
            FenvanorSequenceViewModel inheritFromSeq = new FenvanorSequenceViewModel();

            // The picker's text is the key sequencesDict was built with, so the lookup finds the
            // model that was listed.
            inheritFromSeq = sequencesDict[Sequence_Picker.Items[Sequence_Picker.SelectedIndex]];
            if (inheritFromSeq == null)
                return;

            // Fresh collections so the distinct lists and completed records of a previously
            // selected sequence do not carry over; the list view is pointed at the new empty
            // record list.
            SequenceProcesses = new ObservableCollection<FenvanorProcessViewModel>();
            SequenceObjects = new ObservableCollection<FenvanorObjectViewModel>();
            SequenceResources = new ObservableCollection<FenvanorResourceViewModel>();
            StepsCompleted = new ObservableCollection<FenvanorCollectedDataViewModel>();
            SequenceSteps_ListView.ItemsSource = StepsCompleted; 

            Start_Button.IsEnabled = true;
            Stop_Button.IsEnabled = true;
            AddToSequence_Button.IsEnabled = true;
            currentstep = 0;
            
            // Both stamps are equal, so if Start is never pressed the first step is timed from
            // this selection to the Add click.
            EndTimeCapt = StartTimeCapt = DateTime.Now;
            ListViewCollection = new ObservableCollection<SequenceStepListViewModel>();

            //Add inherited sequence processes to drop down lists.
            // A process, object or resource deleted since the sequence was defined shows no name and
            // is not offered in the pickers.
            PrimaryProcess_Label.Text = "Primary Object: " + ObjectVM.FindObjectWithID(inheritFromSeq.PrimaryObjectID)?.Name;
            PrimaryResource_Label.Text = "Primary Resource: " + ResourceVM.FindResourceWithID(inheritFromSeq.PrimaryResourceID)?.Name;
            SequenceDescription_Label.Text = "Description: " + inheritFromSeq.Description;

            //Add objectname and processname to list to seq steps ListView
            //Find all items with the parentseqId = the id of selcted sequence
            SequenceSteps = SequenceStepVM.GetSequenceSteps(inheritFromSeq.Id);
            
            // Builds one display row per step and collects each process, object and resource once;
            // a reference missing from its store gives a null name and is left out of the distinct
            // lists.
            foreach (var seqstep in SequenceSteps)
            {
                listviewmodel = new SequenceStepListViewModel();
                FenvanorProcessViewModel process = ProcessVM.FindProcessWithID(seqstep.ProcessID);
                FenvanorResourceViewModel resource = ResourceVM.FindResourceWithID(seqstep.PrimaryResourceID);
                FenvanorObjectViewModel fenvanorObject = ObjectVM.FindObjectWithID(seqstep.PrimaryObjectID);

                listviewmodel.ProcessName = process?.Name;
                listviewmodel.ResourceName = resource?.Name;
                listviewmodel.ObjectName = fenvanorObject?.Name;

                if (process != null && !SequenceProcesses.Contains(process))
                {
                    SequenceProcesses.Add(process);
                }

                if (fenvanorObject != null && !SequenceObjects.Contains(fenvanorObject))
                {
                    SequenceObjects.Add(fenvanorObject);
                }

                if (resource != null && !SequenceResources.Contains(resource))
                {
                    SequenceResources.Add(resource);
                }

                ListViewCollection.Add(listviewmodel);
            }

            // Update step display
            if (ListViewCollection.Count > 0)
            {
                // currentstep is 0 here, so the labels describe the first step.
                CurrentObject_Label.Text = "Current Object: " + ListViewCollection[currentstep].ObjectName;
                CurrentResource_Label.Text = "Current Resource: " + ListViewCollection[currentstep].ResourceName;
                CurrentProcess_Label.Text = "Current Process: " + ListViewCollection[currentstep].ProcessName;

                // Setup current step pickers.
                SetupSequencePickers(SequenceObjects, SequenceResources);
                // IndexOf yields -1 when the first step's process is absent from the picker,
                // leaving it with no selection, and the next call then returns without rebuilding.
                CurrentProcess_Picker.SelectedIndex = CurrentProcess_Picker.Items.IndexOf(ProcessVM.FindProcessWithID(SequenceSteps[0].ProcessID)?.Name);
                // Runs after the process picker is set, because it reads that selection to rebuild
                // the object and resource pickers, replacing the sequence-wide lists set up just
                // above; the step's own object and resource are selected in them next.
                SelectObjectsAndResourcesPerProcess();
                CurrentResource_Picker.SelectedIndex = CurrentResource_Picker.Items.IndexOf(ResourceVM.FindResourceWithID(SequenceSteps[0].PrimaryResourceID)?.Name);
                CurrentObject_Picker.SelectedIndex = CurrentObject_Picker.Items.IndexOf(ObjectVM.FindObjectWithID(SequenceSteps[0].PrimaryObjectID)?.Name);
                ProcessDescription_Label.Text = "Comments: " + SequenceSteps[0].Description;

                // Direct the Binding Context to the ListViewCollection        
                SequenceSteps_ListView.BindingContext = null;
                SequenceSteps_ListView.BindingContext = ListViewCollection;

            }
        }

        /// <summary>
        /// Add Selected Process with selelcted Attributes to StepseCompleted list and current sequence steps listview
        /// </summary>
        private void AddToSequence_Button_Click(object sender, EventArgs e)
        {
            // Nothing to add when no sequence is selected.
            if(Sequence_Picker.SelectedIndex < 0)
            {
                return;
            }
            
            // Create a Collected Data Item.
            FenvanorCollectedDataViewModel simcadcollecteddata = new FenvanorCollectedDataViewModel();

            // Stop has not been pressed since the last Start or reset: for example, Start at 12 s
            // and Add at 42 s on the same clock end the step at 42 s with a Duration of 30.
            if (EndTimeCapt <= StartTimeCapt)
            {
                EndTimeCapt = DateTime.Now;
            }

            // Initialize the current sequence step.
            FenvanorSequenceViewModel selectedSequence = sequencesDict[Sequence_Picker.Items[Sequence_Picker.SelectedIndex]];
            if (selectedSequence != null)
            {
                simcadcollecteddata.SequenceID = selectedSequence.Id;
            }
            FenvanorObjectViewModel selectedObject = null;
            // Each picker's text is looked up in the dictionary built when that picker was filled;
            // with no selection the matching ID on the record is left unset.
            if (CurrentObject_Picker.SelectedIndex > -1)
            {
                selectedObject = sequenceObjectsDict[CurrentObject_Picker.Items[CurrentObject_Picker.SelectedIndex]];
            }
            if (selectedObject != null)
            {
                simcadcollecteddata.ObjectID = selectedObject.Id;
            }

            FenvanorResourceViewModel selectedResource = null;
            if (CurrentResource_Picker.SelectedIndex > -1)
            {
                selectedResource = sequenceResourcesDict[CurrentResource_Picker.Items[CurrentResource_Picker.SelectedIndex]];
            }
            if (selectedResource != null)
            {
                simcadcollecteddata.ResourceID = selectedResource.Id;
            }
            FenvanorProcessViewModel selectedProcess = null;
            if (CurrentProcess_Picker.SelectedIndex > -1)
            {
                selectedProcess = sequenceProcessesDict[CurrentProcess_Picker.Items[CurrentProcess_Picker.SelectedIndex]];
            }
            if (selectedProcess != null)
            {
                simcadcollecteddata.ProcessID = selectedProcess.Id;
            }
            simcadcollecteddata.Comments = CommentEntry.Text;
            simcadcollecteddata.StartTime = StartTimeCapt;
            simcadcollecteddata.EndTime = EndTimeCapt;
            TimeSpan diff = EndTimeCapt - StartTimeCapt;
            // Duration is whole and fractional seconds; 1.5 s of timing stores 1.5.
            simcadcollecteddata.Duration = (float)diff.TotalSeconds;

            // Save fenvanor collected data.
            simcadcollecteddata.SaveFenvanorCollectedData(simcadcollecteddata);

            //Move to the next step and update the list
            updatestepinfo();
         
            // Newest record first, so the list shows the latest step at the top.
            StepsCompleted.Insert(0, simcadcollecteddata);

            SequenceSteps_ListView.BindingContext =  StepsCompleted;

            // Rebuilds a display row for every record on each Add, not just the new one, looking
            // each name up again by ID.
            foreach (var step in StepsCompleted)
            {
                listviewmodel = new SequenceStepListViewModel();
                // A record saved with no process, resource or object shows an empty name for it.
                string namestr = ProcessVM.FindProcessWithID(step.ProcessID)?.Name ?? string.Empty;
                // Long names are shortened to their first 15 characters for the list row; a
                // 20-character name keeps 15.
                if(namestr.Length > 16)
                {
                    namestr = namestr.Substring(0, 15);
                }
                listviewmodel.ProcessName = namestr;
                namestr = ResourceVM.FindResourceWithID(step.ResourceID)?.Name ?? string.Empty;
                if (namestr.Length > 16)
                {
                    namestr = namestr.Substring(0, 15);
                }
                listviewmodel.ResourceName = namestr;
                namestr = ObjectVM.FindObjectWithID(step.ObjectID)?.Name ?? string.Empty;
                if (namestr.Length > 16)
                {
                    namestr = namestr.Substring(0, 15);
                }
                listviewmodel.ObjectName = namestr;
                listviewmodel.StartTime = step.StartTime;
                listviewmodel.EndTime = step.EndTime;
                listviewmodel.duration = step.Duration;

                StepsCompletedVM.Add(listviewmodel);
            }        

            // Direct the Bindings to the StepsCompletedVM Collection            
            SequenceSteps_ListView.BindingContext = StepsCompletedVM;
            //Clear the Observable Collection that holds the ListView values. 
            StepsCompletedVM = new ObservableCollection<SequenceStepListViewModel>();

            // Prepare for the next step
            EndTimeCapt = StartTimeCapt = DateTime.Now;
            // Start comes back for the next step unless updatestepinfo has just reached the end of
            // the sequence and disabled Add.
            if (AddToSequence_Button.IsEnabled)
                Start_Button.IsEnabled = true;  

        }

        /// <summary>
        /// Move to the next Sequence Step, update the display and the pickers
        /// </summary>
        private void updatestepinfo()
        {
            // Advances only while a later step exists. With three steps, the first two Adds move
            // currentstep to 1 and then 2; the third leaves it at 2 and shows End of Sequence,
            // disabling all three buttons. With no steps the first Add ends the sequence at once.
            if (currentstep < ListViewCollection.Count() - 1)
            {
                currentstep++;
                CurrentObject_Label.Text = "Current Object: " + ListViewCollection[currentstep].ObjectName;
                CurrentResource_Label.Text = "Current Resource: " + ListViewCollection[currentstep].ResourceName;
                CurrentProcess_Label.Text = "Current Process: " + ListViewCollection[currentstep].ProcessName;
                // Process first, then the rebuild, then resource and object, as in the selection
                // handler, so the step's own choices replace the rebuild's defaults of index 0.
                CurrentProcess_Picker.SelectedIndex = CurrentProcess_Picker.Items.IndexOf(ProcessVM.FindProcessWithID(SequenceSteps[currentstep].ProcessID)?.Name);
                SelectObjectsAndResourcesPerProcess();
                CurrentResource_Picker.SelectedIndex = CurrentResource_Picker.Items.IndexOf(ResourceVM.FindResourceWithID(SequenceSteps[currentstep].PrimaryResourceID)?.Name);
                CurrentObject_Picker.SelectedIndex = CurrentObject_Picker.Items.IndexOf(ObjectVM.FindObjectWithID(SequenceSteps[currentstep].PrimaryObjectID)?.Name);
                ProcessDescription_Label.Text = "Comments: " + SequenceSteps[currentstep].Description;
            }
            else
            {
                CurrentObject_Label.Text = "Current Object: End of Sequence";
                CurrentResource_Label.Text = "Current Resource:  End of Sequence";
                CurrentProcess_Label.Text = "Current Process:  End of Sequence";
                Start_Button.IsEnabled = false;
                Stop_Button.IsEnabled = false;
                AddToSequence_Button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Reset the Start time and reset buttons
        /// </summary>
        private void StartButtonClicked(object sender, EventArgs e)
        {
            // Pressing Start after a Stop puts StartTimeCapt after EndTimeCapt, so the next Add
            // ends the step at its own click time.
            StartTimeCapt = DateTime.Now;
            Start_Button.IsEnabled = false;
            Stop_Button.IsEnabled = true;
            
        }

        /// <summary>
        /// Reset the End time and reset buttons
        /// </summary>
        private void StopButtonClicked(object sender, EventArgs e)
        {
            // Add then records the span from the last Start, or from the last reset, to this
            // moment.
            EndTimeCapt = DateTime.Now;
            Start_Button.IsEnabled = true;
            Stop_Button.IsEnabled = false;
        }

        /// <summary>
        /// Reset the Object and Resource Option pickers based on selection of process dropdown        
        /// </summary>
        private void CurrentProcess_Picker_Closed(object sender, object e)
        {
            // Closing the process picker refilters objects and resources for the chosen process
            // and selects the first of each.
            SelectObjectsAndResourcesPerProcess();
        }
        /// <summary>
        /// Reset the Object and Resource Option pickers based on selection of process dropdown        
        /// </summary>
        public void SelectObjectsAndResourcesPerProcess()
        {
            // Nothing to filter when no process is selected.
            if (CurrentProcess_Picker.SelectedIndex < 0)
            {
                return;
            }
            ObservableCollection<FenvanorObjectViewModel> objectCollection = new ObservableCollection<FenvanorObjectViewModel>();
            ObservableCollection<FenvanorResourceViewModel> resourcecollection = new ObservableCollection<FenvanorResourceViewModel>();
            FenvanorProcessViewModel currentProcess = new FenvanorProcessViewModel();

            // SetupSequencePickers built sequenceProcessesDict from the same names the picker
            // shows, so this key exists.
            currentProcess = sequenceProcessesDict[CurrentProcess_Picker.Items[CurrentProcess_Picker.SelectedIndex]];
            if (currentProcess != null)
            {
                objectCollection = objrelVM.GetRelatedObjects(currentProcess.Id);
                resourcecollection = resrelVM.GetRelatedResources(currentProcess.Id);
                // When either related list is null the pickers are left as they were.
                if (objectCollection == null | resourcecollection == null)
                {
                    return;
                }
                // A process with no related objects or no related resources offers every stored
                // object or resource instead; two related objects and no related resources give a
                // two-entry object picker and a full resource picker.
                if (objectCollection.Count() < 1)
                {
                    objectCollection = this.ObjectVM.GetObjects();
                }
                if (resourcecollection.Count() < 1)
                {
                    resourcecollection = this.ResourceVM.GetResources();
                }

                // Refilling also clears and rebuilds the process picker, so its selection is
                // restored by name next.
                SetupSequencePickers(objectCollection, resourcecollection);
                CurrentProcess_Picker.SelectedIndex = CurrentProcess_Picker.Items.IndexOf(currentProcess.Name);
                // The first item is selected; callers timing a step select the step's own object
                // and resource afterwards.
                CurrentResource_Picker.SelectedIndex = 0;
                CurrentObject_Picker.SelectedIndex = 0;                
            }
        }
        /// <summary>
        /// Populates the sequence dropdown list 
        /// </summary>
        public void InitializesequencePicker()
        {
            // Picker text and dictionary keys come from the same names, in the order of
            // FenvanorSequences.
            Sequence_Picker.Items.Clear();
            sequencesDict = new Dictionary<string, FenvanorSequenceViewModel>();
            foreach (FenvanorSequenceViewModel model in FenvanorSequences)
            {
                sequencesDict.Add(model.Name, model);
                Sequence_Picker.Items.Add(model.Name);
            }
        }
        public void InitializeStepsListView(ObservableCollection<FenvanorCollectedDataViewModel> StepsCompleted)
        {
            // Keys are record Ids, and Dictionary.Add throws on a repeated Id. The parameter
            // shadows the StepsCompleted field, and only the parameter is read.
            StepsDict = new Dictionary<int, FenvanorCollectedDataViewModel>();
            foreach (FenvanorCollectedDataViewModel model in StepsCompleted)
            {
                StepsDict.Add(model.Id, model);
            }
        }

        /// <summary>
        /// Populates the picker dropdowns with Processes, resources, and objects related
        /// to current sequence steps
        /// </summary>
        public void SetupSequencePickers(ObservableCollection<FenvanorObjectViewModel> objCollection, ObservableCollection<FenvanorResourceViewModel> resCollection)
        {
            // The process list always comes from SequenceProcesses; only objects and resources
            // come from the arguments. Each list is cleared and its dictionary replaced, so
            // callers choose the selections again afterwards.
            CurrentProcess_Picker.Items.Clear();
            sequenceProcessesDict = new Dictionary<string, FenvanorProcessViewModel>();
            foreach (FenvanorProcessViewModel model in SequenceProcesses)
            {
                sequenceProcessesDict.Add(model.Name, model);
                CurrentProcess_Picker.Items.Add(model.Name);
            }
            // Add the Objects
            CurrentObject_Picker.Items.Clear();
            sequenceObjectsDict = new Dictionary<string, FenvanorObjectViewModel>();
            foreach (FenvanorObjectViewModel model in objCollection)
            {
                sequenceObjectsDict.Add(model.Name, model);
                CurrentObject_Picker.Items.Add(model.Name);
            } 
            
            // Add resources to object list.
            CurrentResource_Picker.Items.Clear();
            sequenceResourcesDict = new Dictionary<string, FenvanorResourceViewModel>();
            foreach (FenvanorResourceViewModel model in resCollection)
            {
                sequenceResourcesDict.Add(model.Name, model);
                CurrentResource_Picker.Items.Add(model.Name);
            }
        }
    }
}
