/*
 * Creates, edits or deletes a single FenvanorObject through its view model. The constructors
 * choose the mode: with no view model a fresh one is used and the delete button is hidden;
 * otherwise the fields are filled from it. Saving checks the name, rejects a name used by another
 * object, then turns the view model's result string into an alert and pops the page on success.
 * Deleting, after confirmation, clears grid data and the object's process relationships before
 * deleting the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SimData.ViewModels;
using SimData.Models;

namespace SimData
{
    public partial class EditObjectPropertiesPage : ContentPage
    {
        private FenvanorObjectViewModel MyFenvanorObject;
        ProcessObjectRelationshipViewModels objrelVM = new ProcessObjectRelationshipViewModels();
        Dictionary<string, int> objectIDs;
        public EditObjectPropertiesPage()
        {
            InitializeComponent();
            MyFenvanorObject = new FenvanorObjectViewModel();
            DeleteSelectedObject.IsVisible = false;
        }
        /// <summary>
        /// Edit mode when given a view model; a null argument falls back to the same add mode as
        /// the parameterless constructor.
        /// </summary>
        public EditObjectPropertiesPage(object fenvanorObject)
        {
            InitializeComponent();

            if(fenvanorObject == null)
            {
                MyFenvanorObject = new FenvanorObjectViewModel();
                DeleteSelectedObject.IsVisible = false;
                return;
            }
            // Any non-null argument must be a FenvanorObjectViewModel, or the cast throws
            // InvalidCastException.
            MyFenvanorObject = (FenvanorObjectViewModel)fenvanorObject;
            ObjectNamePanel.Text = MyFenvanorObject.Name;
            ObjectDescriptionPanel.Text = MyFenvanorObject.Description;
            DeleteSelectedObject.IsVisible = true;
        }

        /// <summary>
        /// Clears the placeholder on focus; the text must match exactly, so text the user has typed
        /// stays.
        /// </summary>
        public void OnObjectNameFocused(object sender, EventArgs e)
        {
            if(ObjectNamePanel.Text.Equals("Enter Object Name"))
            {
                ObjectNamePanel.Text = string.Empty;
            }
        }

        public void OnObjectDescFocused(object sender, EventArgs e)
        {
            if(ObjectDescriptionPanel.Text.Equals("Enter Object Description"))
            {
                ObjectDescriptionPanel.Text = string.Empty;
            }
        }

        public async void OnSaveClickChanges(object sender, EventArgs e)
        {
            // The second check catches whitespace-only names such as three spaces, which trim to
            // empty.
            if (string.IsNullOrEmpty(ObjectNamePanel.Text) || string.IsNullOrEmpty(ObjectNamePanel.Text.Trim()))
            {
                await DisplayAlert("Save Object", "The object needs a name", "Ok");
                return;
            }
            // These are written into the view model before the duplicate check, so in edit mode
            // the caller's instance keeps the new text even if the save is rejected.
            MyFenvanorObject.Name = ObjectNamePanel.Text;
            MyFenvanorObject.Description = ObjectDescriptionPanel.Text;
            FenvanorObjectViewModels simobjVM = new FenvanorObjectViewModels();
            // Names are compared exactly and case-sensitively, and a match with the same Id is
            // skipped, so an edited object can keep its own name. Example: renaming object 3 to a
            // name held by object 5 is rejected.
            if (simobjVM.GetObjects() != null && simobjVM.GetObjects().Count(obj => obj.Name == MyFenvanorObject.Name && obj.Id != MyFenvanorObject.Id) > 0)
            {
                await DisplayAlert("Save Object", MyFenvanorObject.Name + " already exists", "Ok");
            }
            else
            {

                // The outcome comes back as a string, and any value other than the three checked
                // below is reported as a failed update.
                string results = MyFenvanorObject.SaveFenvanorObject(MyFenvanorObject);
                if (results.Equals("Object Added"))
                {
                    await DisplayAlert("Add Object", MyFenvanorObject.Name + " has been added", "Ok");
                    // The page closes only after a successful add or update; on failure it stays
                    // open so the user can retry.
                    await Navigation.PopAsync();
                }
                else if (results.Equals("Object Updated"))
                {
                    await DisplayAlert("Add Object", MyFenvanorObject.Name + " has been updated", "Ok");
                    await Navigation.PopAsync();
                }
                else if (results.Equals("Object Add Failed"))
                {
                    await DisplayAlert("Add Object", MyFenvanorObject.Name + " could not be added", "Ok");
                }
                else
                {
                    await DisplayAlert("Add Object", MyFenvanorObject.Name + " could not be updated", "Ok");
                }
            }



        }

        public async void OnDeleteObject(object sender, EventArgs e)
        {
            bool deleteObject = await DisplayAlert("Delete",
                "Delete" + MyFenvanorObject.Name, "Yes", "No");
            if (deleteObject == true)
            {
                // Runs only after the user confirms. Grid data and this object's relationships to
                // each process are cleared before the object itself is deleted.
                MultipleProcessCollectionPage mpcp = new MultipleProcessCollectionPage();
                mpcp.ClearAllGridData();
                FenvanorProcessViewModels simprocessVM = new FenvanorProcessViewModels();
                foreach (FenvanorProcessViewModel process in simprocessVM.GetProcesss())
                {
                    objrelVM.DeleteRelationship(MyFenvanorObject.Id, process.Id);
                }
                var results = MyFenvanorObject.DeleteFenvanorObject(MyFenvanorObject.Id);

                // Only the exact string "Success" counts as deleted; any other result keeps the
                // page open.
                if (results.Equals("Success"))
                {
                    await DisplayAlert("Delete Object", MyFenvanorObject.Name + " has been deleted", "Ok");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Delete Object", MyFenvanorObject.Name + " could not be deleted", "Ok");
                }                
            }



        }
    }
}
