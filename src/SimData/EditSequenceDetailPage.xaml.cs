/*
 * Shows one sequence and lets the user add and delete its steps. The constructor loads every
 * object, resource and process plus the sequence's saved steps, turns each step into a row of
 * display names, fills the three pickers with their name-keyed dictionaries, narrows the object
 * and resource pickers to the selected process, and draws the steps as tappable tiles. Tapping a
 * tile records that step for deletion. Adding or deleting goes through the step view model, then
 * reloads the steps from storage and redraws the tiles. Each picker is refilled together with its
 * name dictionary, since a new step's IDs are found by looking up the picker's selected text
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Collections.ObjectModel;
using SimData.ViewModels;

namespace SimData
{
    public partial class EditSequenceDetailPage : ContentPage
    {



        /// <summary>
        /// Builds only the XAML controls and the return handler; no view models, lists, pickers or
        /// tiles are loaded.
        /// </summary>
        public EditSequenceDetailPage()
		{
			InitializeComponent();

            ReturnToMain.Clicked += ReturnToMainButtonClicked;
        }




        /// <summary>
        /// Runs the full load. The label, picker and grid steps below must follow the data loads,
        /// because each reads the collections filled here.
        /// </summary>
        public EditSequenceDetailPage(
            object fenvanorSequence)
        {
            InitializeComponent();

            ReturnToMain.Clicked += ReturnToMainButtonClicked;

            // A null argument starts a new, empty sequence; any other object must be a
            // FenvanorSequenceViewModel, or the cast throws InvalidCastException.
            if (fenvanorSequence == null)
            {
                MyFenvanorSequence = new FenvanorSequenceViewModel();
            }
            else
            {
                MyFenvanorSequence = (FenvanorSequenceViewModel)fenvanorSequence;
            }

            ResourcesVM = new FenvanorResourceViewModels();
            FenvanorObjectsVM = new FenvanorObjectViewModels();
            ProcessesVM = new FenvanorProcessViewModels();
            SequenceStepsVM = new FenvanorSequenceStepViewModels();

            ListViewCollection = new ObservableCollection<SequenceStepListViewModel>();

            // These four collections feed the name lookups and the pickers. They are also the
            // fallback lists when a process has no related objects or resources.
            simcadobjects = FenvanorObjectsVM.GetObjects();
            simcadresources = ResourcesVM.GetResources();
            simcadprocesses = ProcessesVM.GetProcesss();
            simcadstepsequence = SequenceStepsVM.GetSequenceSteps(MyFenvanorSequence.Id);

            processSequence = new ObservableCollection<FenvanorProcessViewModel>();

            // The primary resource and object are looked up by ID; a null result shows as
            // Undefined below and leaves its picker unselected at first.
            FenvanorResourceViewModel primaryres = ResourcesVM.FindResourceWithID(MyFenvanorSequence.PrimaryResourceID);
            FenvanorObjectViewModel primaryobj = FenvanorObjectsVM.FindObjectWithID(MyFenvanorSequence.PrimaryObjectID);

            foreach (FenvanorSequenceStepViewModel o in simcadstepsequence)
            {
                listviewmodel = new SequenceStepListViewModel();
                // A step whose process, resource or object has since been deleted shows no name
                // for it.
                listviewmodel.ProcessName = (ProcessesVM.FindProcessWithID(o.ProcessID))?.Name;
                listviewmodel.ResourceName = (ResourcesVM.FindResourceWithID(o.PrimaryResourceID))?.Name;
                listviewmodel.ObjectName = (FenvanorObjectsVM.FindObjectWithID(o.PrimaryObjectID))?.Name;
                listviewmodel.itemID = o.Id;

                ListViewCollection.Add(listviewmodel);

                processSequence.Add(ProcessesVM.FindProcessWithID(o.ProcessID));
            }

            StepTable.BindingContext = ListViewCollection;



            SequenceName_Label.Text = "Sequence Name: " + MyFenvanorSequence.Name;
            if (primaryres != null)
            {
                Resource_Label.Text = "Primary Resource: " + primaryres.Name;
            }
            else
            {
                Resource_Label.Text = "Primary Resource: Undefined";
            }
            if (primaryobj != null)
            {
                Object_Label.Text = "Primary Object: " + primaryobj.Name;
            }
            else
            {
                Object_Label.Text = "Primary Object: Undefined";
            }
            Description_Label.Text = "Description: " + MyFenvanorSequence.Description;

            // The pickers are filled first, so the primary resource and object are selected by
            // name; IndexOf returns -1 only when the name is not in the picker.
            initDictionaries();

            ResourcePicker.SelectedIndex = primaryres != null ? ResourcePicker.Items.IndexOf(primaryres.Name) : -1;
            ObjectsPicker.SelectedIndex = primaryobj != null ? ObjectsPicker.Items.IndexOf(primaryobj.Name) : -1;
            // The first process is selected so the filter below has a process to work from.
            ProcessPicker.SelectedIndex = 0;

            // When both relationship lookups return lists, the filter refills the object and
            // resource pickers and selects their first entries, which replaces the primary
            // selections just made.
            SelectObjectsAndResourcesPerProcess();

            initGrid();
        }




        /// <summary>
        /// These give the objects and resources linked to a process ID and are used only by the
        /// process filter.
        /// </summary>
        private ProcessObjectRelationshipViewModels objrelVM = new ProcessObjectRelationshipViewModels();
        private ProcessResourceRelationshipViewModels resrelVM = new ProcessResourceRelationshipViewModels();


        FenvanorObjectViewModels FenvanorObjectsVM;
        ObservableCollection<FenvanorObjectViewModel> simcadobjects;
        FenvanorResourceViewModels ResourcesVM;
        ObservableCollection<FenvanorResourceViewModel> simcadresources;
        FenvanorProcessViewModels ProcessesVM;
        ObservableCollection<FenvanorProcessViewModel> simcadprocesses;

        /// <summary>
        /// Holds the step whose tile was last tapped. It is null until a tap and is cleared after
        /// that step is deleted, so the same ID is not deleted twice.
        /// </summary>
        SequenceStepListViewModel stepTableClickedItem;

        /// <summary>
        /// Scratch item reused by every reload loop; only its value inside the loop matters.
        /// </summary>
        SequenceStepListViewModel listviewmodel;
        ObservableCollection<SequenceStepListViewModel> ListViewCollection;
        FenvanorSequenceStepViewModels SequenceStepsVM;
        ObservableCollection<FenvanorSequenceStepViewModel> simcadstepsequence;
        ObservableCollection<FenvanorProcessViewModel> processSequence;
        FenvanorSequenceViewModel MyFenvanorSequence;

	    /// <summary>
	    /// Holds the tile for each shown step, keyed by the step ID as a string, and is rebuilt on
	    /// every grid redraw.
	    /// </summary>
	    Dictionary<String, Grid> gridTiles;

	    /// <summary>
	    /// Each map takes a name shown in a picker to its view model, so the picker's selected text
	    /// can be turned back into an ID.
	    /// </summary>
	    Dictionary<String, FenvanorResourceViewModel> resourcesDict;
	    Dictionary<String, FenvanorProcessViewModel> processDict;
	    Dictionary<String, FenvanorObjectViewModel> objectDict;


        // Initializes all Dictionaries
        private void initDictionaries(){

		resourcesDict = new Dictionary<String, FenvanorResourceViewModel>();
		processDict = new Dictionary<String, FenvanorProcessViewModel>();
		objectDict = new Dictionary<String, FenvanorObjectViewModel>();

		ResourcePicker.Items.Clear();
		foreach(var resource in simcadresources){
			// Dictionary.Add throws ArgumentException on a repeated name, so resource, process and
			// object names must each be unique for the page to load.
			resourcesDict.Add(resource.Name,resource);
			ResourcePicker.Items.Add(resource.Name);
		}

		ProcessPicker.Items.Clear();
		foreach(var process in simcadprocesses){
			processDict.Add(process.Name,process);
			ProcessPicker.Items.Add(process.Name);
		}

		ObjectsPicker.Items.Clear();
		foreach(var obj in simcadobjects){	
			objectDict.Add(obj.Name,obj);
			ObjectsPicker.Items.Add(obj.Name);
		}



	}

	//Updates resources and objects based on processes
	private void updateDictionaries(ObservableCollection<FenvanorObjectViewModel> objVMs, ObservableCollection<FenvanorResourceViewModel> resVMs){

		// Only the resource and object maps and pickers are replaced; the process map and picker
		// stay as initDictionaries built them, so the chosen process is kept.
		resourcesDict = new Dictionary<String, FenvanorResourceViewModel>();
		objectDict = new Dictionary<String, FenvanorObjectViewModel>();

		ResourcePicker.Items.Clear();
		foreach(var resource in resVMs){
			resourcesDict.Add(resource.Name, resource);
			ResourcePicker.Items.Add(resource.Name);
		}

		ObjectsPicker.Items.Clear();
		foreach(var obj in objVMs){	
			objectDict.Add(obj.Name,obj);
			ObjectsPicker.Items.Add(obj.Name);
		}

	}

        // Creates the list that stores all the step instructions for the sequence
        private void initGrid(){
		// i is the grid row and j the count of tiles placed so far, five to a row: the tile at
		// position j goes to column j % 5, row j / 5. For seven steps, positions 0 to 4 fill row 0
		// and positions 5 and 6 go to columns 0 and 1 of row 1.
		int i = 0;
		int j = 0;

		gridTiles = new Dictionary<String, Grid>();
		// Old tiles, and the rows added after the first for them, are removed first so a rebuild
		// does not stack them.
		StepTable.Children.Clear();
		while (StepTable.RowDefinitions.Count > 1) StepTable.RowDefinitions.RemoveAt(1);


		foreach(var step in ListViewCollection){
			Grid tile = new Grid();
			tile.BackgroundColor = Color.Blue;
			// The step ID is kept in StyleId so the tap handler can tell which step a tile shows.
			tile.StyleId = step.itemID.ToString();

			// Each tile stacks the process, object and resource names in rows 0 to 2 of its own
			// grid.
			tile.Children.Add(new Label{ Text = step.ProcessName}, 0, 0);
			tile.Children.Add(new Label{ Text = step.ObjectName}, 0, 1);
			tile.Children.Add(new Label{ Text = step.ResourceName}, 0, 2);

			var tileTapped = new TapGestureRecognizer {
				NumberOfTapsRequired = 1
			};
			tileTapped.Tapped += itemSelected;
			tile.GestureRecognizers.Add(tileTapped);

			// A repeated step ID would make this Add throw.
			gridTiles.Add(step.itemID.ToString(), tile);

			// A row definition is added when a new row of five starts past the first. At position
			// 5, i is 1 and 5 % 5 is 0, so row 1 is added once.
			if(i >= 1 && j % 5 == 0) {
				StepTable.RowDefinitions.Add(new RowDefinition());
			}

			StepTable.Children.Add(tile, j % 5, i);
			j++;
			i = j / 5; 
		}
	}

	// The item the user has selected on the grid
	private void itemSelected(object sender, EventArgs e){
		// The tapped tile's StyleId is parsed back to the step ID and matched in the current list.
		// First throws if no step has that ID, so tiles and list must come from the same rebuild.
		stepTableClickedItem = ListViewCollection.First(obj => obj.itemID == int.Parse(((Grid)sender).StyleId));
    	
	}

        // Returns back to the main page
        public async void ReturnToMainButtonClicked(object sender, EventArgs e)
		{
			// Returns to the main page at the root of the navigation stack.
			await Navigation.PopToRootAsync();
		}


        // Calls Function to filter list of resources and objects based on new Process Focus
        public void ProcessPicker_Closed(object sender, EventArgs e)
        {
            // Resets the object and resource selections to their first entries whenever both
            // relationship lookups return lists.
            SelectObjectsAndResourcesPerProcess();
        }


        public void ProcessPicker_SelectionChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Saves a new step made from the three picker selections and the description box, then
        /// reloads the sequence's steps and redraws the grid.
        /// </summary>
        public void AddStepButtonTapped(object sender, EventArgs e)
        {
            FenvanorSequenceStepViewModel sequencestep = new FenvanorSequenceStepViewModel();
            // SelectedIndex is -1 when nothing is chosen, e.g. in an empty picker. A step needs a
            // process, an object and a resource, so then nothing is saved.
            if (ProcessPicker.SelectedIndex < 0 || ObjectsPicker.SelectedIndex < 0 || ResourcePicker.SelectedIndex < 0)
            {
                return;
            }

            ListViewCollection = new ObservableCollection<SequenceStepListViewModel>();

            sequencestep.SequenceID = MyFenvanorSequence.Id;
		// SelectedIndex is -1 when nothing is chosen, which the return above rules out.
		if(ObjectsPicker.SelectedIndex > -1){
			// Each picker's selected text is looked up in the dictionary filled with that picker,
			// turning the shown name into the ID stored on the step.
			sequencestep.PrimaryObjectID = objectDict[ObjectsPicker.Items[ObjectsPicker.SelectedIndex]].Id;
		}
		if(ResourcePicker.SelectedIndex > -1){
			sequencestep.PrimaryResourceID = resourcesDict[ResourcePicker.Items[ResourcePicker.SelectedIndex]].Id;
		}
		if(ProcessPicker.SelectedIndex > -1){
			sequencestep.ProcessID = processDict[ProcessPicker.Items[ProcessPicker.SelectedIndex]].Id;
		}

            sequencestep.Description = StepDescriptionBox.Text;

            sequencestep.SaveFenvanorSequenceStep(sequencestep);

            // Steps are read back from storage rather than appended locally, so the grid shows
            // what was stored, including the new step's ID.
            simcadstepsequence = SequenceStepsVM.GetSequenceSteps(MyFenvanorSequence.Id);

		foreach (FenvanorSequenceStepViewModel o in simcadstepsequence) {
			listviewmodel = new SequenceStepListViewModel ();
			listviewmodel.ProcessName = (ProcessesVM.FindProcessWithID (o.ProcessID))?.Name;
			listviewmodel.ResourceName = (ResourcesVM.FindResourceWithID (o.PrimaryResourceID))?.Name;
			listviewmodel.ObjectName = (FenvanorObjectsVM.FindObjectWithID (o.PrimaryObjectID))?.Name;
			listviewmodel.itemID = o.Id;
			ListViewCollection.Add (listviewmodel);

			processSequence.Add (ProcessesVM.FindProcessWithID(o.ProcessID));
		}

		initGrid();
        }


        /// <summary>
        /// Deletes the step whose tile was last tapped. With no tap recorded, it only reloads the
        /// steps and redraws.
        /// </summary>
        public void DeleteStepButtonTapped(object sender, EventArgs e)
        {
            FenvanorSequenceStepViewModel sequencestep = new FenvanorSequenceStepViewModel();

		if(stepTableClickedItem != null){
		    sequencestep.DeleteFenvanorSequenceStep(stepTableClickedItem.itemID);
		    stepTableClickedItem = null;
		}

            RefreshList();
        }


        /// <summary>
        /// Repeats the constructor's load: it reads the sequence's steps again, rebuilds the
        /// display rows with names looked up by ID and redraws the tiles.
        /// </summary>
        private void RefreshList()
        {
            ListViewCollection = new ObservableCollection<SequenceStepListViewModel>();

            simcadstepsequence = SequenceStepsVM.GetSequenceSteps(MyFenvanorSequence.Id);

            foreach (FenvanorSequenceStepViewModel o in simcadstepsequence)
            {
                listviewmodel = new SequenceStepListViewModel();
                listviewmodel.ProcessName = (ProcessesVM.FindProcessWithID(o.ProcessID))?.Name;
                listviewmodel.ResourceName = (ResourcesVM.FindResourceWithID(o.PrimaryResourceID))?.Name;
                listviewmodel.ObjectName = (FenvanorObjectsVM.FindObjectWithID(o.PrimaryObjectID))?.Name;
                listviewmodel.itemID = o.Id;
                ListViewCollection.Add(listviewmodel);

                processSequence.Add(ProcessesVM.FindProcessWithID(o.ProcessID));
            }

            initGrid();
        }



        /// <summary>
        /// Narrows the object and resource pickers to those related to the chosen process, which is
        /// looked up by the name shown in the process picker.
        /// </summary>
        public void SelectObjectsAndResourcesPerProcess()
        {
            if(ProcessPicker.SelectedIndex < 0){return;}

		ObservableCollection<FenvanorObjectViewModel> relatedobjects = new ObservableCollection<FenvanorObjectViewModel>();
		ObservableCollection<FenvanorResourceViewModel> relatedresources = new ObservableCollection<FenvanorResourceViewModel>();
		FenvanorProcessViewModel selectedprocess = processDict[ProcessPicker.Items[ProcessPicker.SelectedIndex]];

		if(selectedprocess != null){
			     relatedobjects = objrelVM.GetRelatedObjects(selectedprocess.Id);
			     relatedresources = resrelVM.GetRelatedResources(selectedprocess.Id);
			     


			// When either lookup returns null, the pickers and their dictionaries are left as they
			// were.
			if (relatedobjects == null || relatedresources == null)
			{
			    return;
			}

			// A process with no related objects, or no related resources, offers the full list in
			// that picker instead, so a step can still be built.
			if (relatedobjects.Count() < 1)
			{
			    relatedobjects = simcadobjects;
			}
			if (relatedresources.Count() < 1)
			{
			    relatedresources = simcadresources;
			}

			    updateDictionaries(relatedobjects, relatedresources);

			    // The first entry of each refilled picker is selected, replacing any earlier
			    // choice.
			    ResourcePicker.SelectedIndex = 0;
			    ObjectsPicker.SelectedIndex = 0;
		}

        }

    }
}
