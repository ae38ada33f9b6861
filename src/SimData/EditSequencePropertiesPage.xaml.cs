/*
 * Lets the user create or edit a sequence by filling two pickers with the names of all objects and
 * resources. Each shown name is mapped back to its view model through dictionaries. On save, the
 * name, description and chosen object and resource IDs are written into the sequence view model,
 * which is then asked to save itself. The constructor fills the pickers before preselecting
 * entries, because preselection searches the freshly filled Items by name. Saving or deleting pops
 * the page only when the view model returns "Success".
 */
using Xamarin.Forms;
using SimData.Models;
using SimData.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;


namespace SimData
{
    public partial class EditSequencePropertiesPage : ContentPage
    {
        private FenvanorSequenceViewModel MyFenvanorSequence;
        private FenvanorObjectViewModels FenvanorObjectsVM;
        private ObservableCollection<FenvanorObjectViewModel> simcadobjects;
        private FenvanorResourceViewModels ResourcesVM;
        private ObservableCollection<FenvanorResourceViewModel> simcadresources;
        /// <summary>
        /// Keyed by display name, since the pickers hold only names and a selected index yields a
        /// name rather than a view model.
        /// </summary>
        private Dictionary<String, FenvanorObjectViewModel> objectVMDict;
        private Dictionary<String, FenvanorResourceViewModel> resVMDict;

        /// <summary>
        /// Builds only the XAML controls: the pickers stay empty and no sequence view model is set.
        /// </summary>
        public EditSequencePropertiesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The argument must be null or a FenvanorSequenceViewModel, otherwise the cast below
        /// throws InvalidCastException.
        /// </summary>
        public EditSequencePropertiesPage(object fenvanorSequence) {
            InitializeComponent();

            FenvanorObjectsVM = new FenvanorObjectViewModels();
            simcadobjects = FenvanorObjectsVM.GetObjects();

            ResourcesVM = new FenvanorResourceViewModels();
            simcadresources = ResourcesVM.GetResources();

            initDictionaries();

            // Null means a new sequence, so there is nothing to delete or copy, and the return
            // skips preselecting picker entries.
            if (fenvanorSequence == null)
            {
                MyFenvanorSequence = new FenvanorSequenceViewModel();
                DeleteSelectedSequence.IsEnabled = false;
                UpdateSequenceButton_Copy.IsEnabled = false;
                return;
            } else {
                MyFenvanorSequence = (FenvanorSequenceViewModel)fenvanorSequence;
                SequenceNamePanel.Text = MyFenvanorSequence.Name;
                SequenceDescriptionPanel.Text = MyFenvanorSequence.Description;
                // IndexOf gives -1 when the stored resource's name is not among the items, or the
                // resource has since been deleted, which leaves the picker with no selection.
                ResourcesPicker.SelectedIndex = ResourcesPicker.Items.IndexOf(ResourcesVM.FindResourceWithID(MyFenvanorSequence.PrimaryResourceID)?.Name);
                ObjectsPicker.SelectedIndex = ObjectsPicker.Items.IndexOf(FenvanorObjectsVM.FindObjectWithID(MyFenvanorSequence.PrimaryObjectID)?.Name);

                // HasCollectedData is called with no sequence ID, so any collected data at all
                // disables Delete here.
                FenvanorCollectedDataViewModel myFenvanorCollectedDataVM = new FenvanorCollectedDataViewModel();
                if (myFenvanorCollectedDataVM.HasCollectedData())
                {
                    DeleteSelectedSequence.IsEnabled = false;
                }
            }
        }

        public void ResourcesPicker_SelectionChanged(object sender, EventArgs e)
        {
        }

        public async void OnDefinedSequenceDetail(object sender, EventArgs e)
        {
            // Opens the detail editor for this page's sequence view model.
            await Navigation.PushAsync(new EditSequenceDetailPage(MyFenvanorSequence));
        }

        public async void OnSaveClickChanges(object sender, EventArgs e)
        {
            FenvanorObjectViewModel mySelectedFenvanorObject = null;
            // An index of -1 means nothing is picked. Otherwise Items gives the name and the
            // dictionary maps it back to the view model.
            if (ObjectsPicker.SelectedIndex > -1)
            {
                mySelectedFenvanorObject = objectVMDict[ObjectsPicker.Items[ObjectsPicker.SelectedIndex]];
            }

            FenvanorResourceViewModel mySelectedFenvanorResource = null;
            if (ResourcesPicker.SelectedIndex > -1)
            {
                mySelectedFenvanorResource = resVMDict[ResourcesPicker.Items[ResourcesPicker.SelectedIndex]];
            }


            // Only null text counts as missing, so an emptied Entry whose Text is "" still passes
            // this check.
            if (SequenceNamePanel.Text == null || SequenceDescriptionPanel.Text == null || mySelectedFenvanorObject == null || mySelectedFenvanorResource == null)
            {
                await DisplayAlert("Save Unsuccessful", "Sequence not saved because the definition is incomplete", "Ok");
            }
            else
            {
                // Values are copied onto the view model only after validation. A rejected form
                // leaves it unchanged, but a failed save below keeps the new values.
                MyFenvanorSequence.Name = SequenceNamePanel.Text;
                MyFenvanorSequence.Description = SequenceDescriptionPanel.Text;
                MyFenvanorSequence.PrimaryObjectID = mySelectedFenvanorObject.Id;
                MyFenvanorSequence.PrimaryResourceID = mySelectedFenvanorResource.Id;

                // Any returned string other than exactly "Success" is treated as failure and the
                // page stays open.
                if (MyFenvanorSequence.SaveFenvanorSequence(MyFenvanorSequence).Equals("Success"))
                {
                    await DisplayAlert("Add Object", MyFenvanorSequence.Name + " has been added", "Ok");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Add Object", MyFenvanorSequence.Name + " could not be added", "Ok");
                }
            }
        }

        public async void OnDeleteSequence(object sender, EventArgs e)
        {
            // With accept and cancel buttons, DisplayAlert returns true only when "Yes" is tapped.
            bool answer = await DisplayAlert("Delete", "Delete " + MyFenvanorSequence.Name, "Yes", "No");
            if (answer == true)
            {
                // if deleteFenvanorSequences successful, pop page
                // otherwise do not pop page
                if (MyFenvanorSequence.DeleteFenvanorSequence(MyFenvanorSequence.Id).Equals("Success"))
                {
                    await DisplayAlert("Delete Object", MyFenvanorSequence.Name + " has been deleted", "Ok");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Delete Object", MyFenvanorSequence.Name + " could not be deleted", "Ok");
                }

            }
        }

        /// <summary>
        /// Clears each picker before refilling it, so item positions follow the collection order
        /// and each name appears once. Dictionary.Add throws ArgumentException if two objects or
        /// two resources share a name.
        /// </summary>
        private void initDictionaries()
        {
            ObjectsPicker.Items.Clear();
            objectVMDict = new Dictionary<String, FenvanorObjectViewModel>();
            foreach (FenvanorObjectViewModel MyFenvanorObjectVM in simcadobjects)
            {
                objectVMDict.Add(MyFenvanorObjectVM.Name, MyFenvanorObjectVM);
                ObjectsPicker.Items.Add(MyFenvanorObjectVM.Name);
            }
            ResourcesPicker.Items.Clear();
            resVMDict = new Dictionary<String, FenvanorResourceViewModel>();
            foreach (FenvanorResourceViewModel MyFenvanorResourceVM in simcadresources)
            {
                resVMDict.Add(MyFenvanorResourceVM.Name, MyFenvanorResourceVM);
                ResourcesPicker.Items.Add(MyFenvanorResourceVM.Name);
            }
        }
    }
}
