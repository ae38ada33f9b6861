/*
 * Edits one process: its name and description, plus its links to objects and to resources, each
 * stored as a relationship row. The pickers and lists show names only, so four dictionaries map
 * each shown name back to its Id. initDictionaries fills the pickers with all objects and
 * resources. updateRelatedDictionaries refills the lists with those linked to MyFenvanorProcess
 * and is rerun after every add or delete. Relationship controls and the delete button are shown
 * only when an existing process is passed in. Save and delete report through alerts and leave the
 * page only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimData.Models;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
	public partial class EditProcessPropertiesPage : ContentPage
	{
		/// <summary>
		/// Name-to-Id maps for every resource and object offered in the two pickers, rebuilt by
		/// initDictionaries; names are the keys, so Dictionary.Add throws if two share a name.
		/// </summary>
		private Dictionary<string, int> resourceIDs;
		/// <summary>
		/// Name-to-Id maps for the resources and objects already linked to this process, rebuilt by
		/// updateRelatedDictionaries; the parameterless constructor never calls it, so there they
		/// stay null.
		/// </summary>
		private Dictionary<string, int> relResourcesIDs;
		private Dictionary<string, int> objectIDs;
		private Dictionary<string, int> relObjectsIDs;

		/// <summary>
		/// The process being edited; the constructor that takes an argument replaces this instance,
		/// and its Id keys every relationship lookup on the page.
		/// </summary>
		private FenvanorProcessViewModel MyFenvanorProcess = new FenvanorProcessViewModel();
		private FenvanorObjectViewModels ObjectsVM = new FenvanorObjectViewModels();
		/// <summary>
		/// GetResources caches its list inside this instance and FindResourceWithID searches that
		/// cache, so lookups see the resources loaded by initDictionaries rather than rereading the
		/// table.
		/// </summary>
		private FenvanorResourceViewModels ResourceVM = new FenvanorResourceViewModels();
		private ProcessObjectRelationshipViewModels objrelVM = new ProcessObjectRelationshipViewModels();
		private ProcessResourceRelationshipViewModels resrelVM = new ProcessResourceRelationshipViewModels();

		public EditProcessPropertiesPage()
		{
			InitializeComponent();
			initDictionaries();
			// A process started here begins with every relationship control and the delete button
			// hidden.
			HideOrShowRelatedViews(false);
		}

		/// <summary>
		/// Null means a new process. Anything else must be a FenvanorProcessViewModel, or the cast
		/// throws InvalidCastException.
		/// </summary>
		public EditProcessPropertiesPage(object fenvanorProcess)
		{
			InitializeComponent();
			if (fenvanorProcess == null)
			{
				MyFenvanorProcess = new FenvanorProcessViewModel();
				HideOrShowRelatedViews(false);
			}
			else
			{
				MyFenvanorProcess = (FenvanorProcessViewModel)fenvanorProcess;
				ProcessNamePanel.Text = MyFenvanorProcess.Name;
				ProcessDescriptionPanel.Text = MyFenvanorProcess.Description;
				HideOrShowRelatedViews(true);
			}
			// Must run after MyFenvanorProcess is set, because the related lists are looked up by
			// its Id.
			initDictionaries();
			updateRelatedDictionaries();
		}

		/// <summary>
		/// Toggles all relationship controls and the delete button together; both constructors call
		/// it, passing true only for an existing process.
		/// </summary>
		public void HideOrShowRelatedViews(bool visible)
		{
			Label.IsVisible = visible;
			Label1.IsVisible = visible;
			RelatedObject_Picker.IsVisible = visible;
			AddObjectRelationship_Button.IsVisible = visible;
			RelatedObjects_ListView.IsVisible = visible;
			DeleteObjectRelationship_Button.IsVisible = visible;
			RelatedResource_Picker.IsVisible = visible;
			AddResourceRelationship_Button.IsVisible = visible;
			RelatedResources_ListView.IsVisible = visible;
			DeleteResourceRelationship_Button.IsVisible = visible;
			DeleteSelectedProcess.IsVisible = visible;
		}

		public void OnProcessNameFocused(object sender, EventArgs e)
		{
			// The placeholder is cleared only while it is still unchanged, so typed text survives
			// a refocus.
			if (ProcessNamePanel.Text.Equals("Enter Process Name"))
			{
				ProcessNamePanel.Text = string.Empty;
			}
			ProcessNamePanel.Focus();
		}

		public void OnProcessDescFocused(object sender, EventArgs e)
		{
			if (ProcessDescriptionPanel.Text != string.Empty && ProcessDescriptionPanel.Text.Equals("Enter Process Description"))
			{
				ProcessDescriptionPanel.Text = string.Empty;
			}
		}

		public async void OnSaveClickChanges(object sender, EventArgs e)
		{
			// Trim catches names made only of spaces: "   " trims to "" and is rejected, while "
			// Mill " passes and is saved untrimmed.
			if (string.IsNullOrEmpty(ProcessNamePanel.Text) || string.IsNullOrEmpty(ProcessNamePanel.Text.Trim()))
			{
				await DisplayAlert("Save Process", "The process needs a name", "Ok");
				return;
			}

			MyFenvanorProcess.Name = ProcessNamePanel.Text;
			MyFenvanorProcess.Description = ProcessDescriptionPanel.Text;

			// Names are compared with ==, so the match is exact and case-sensitive: "Mill" blocks
			// another "Mill" but not "mill".
			FenvanorProcessViewModels processes = new FenvanorProcessViewModels();
			// Only another process with the same name stops the save, because a matching Id is the
			// process being edited.
			if (processes.GetProcesss() != null && processes.GetProcesss().Any(obj => obj.Name == MyFenvanorProcess.Name && obj.Id != MyFenvanorProcess.Id))
			{
				await DisplayAlert("Save Process", MyFenvanorProcess.Name + " already exists", "Ok");
				return;
			}

			// SaveFenvanorProcess reports by message string; only "Process Added" and "Process
			// Updated" close the page, and any string other than "Process Add Failed" is shown as
			// an update failure while the page stays open.
			string result = MyFenvanorProcess.SaveFenvanorProcess(MyFenvanorProcess);
			if (result.Equals("Process Added"))
			{
				await DisplayAlert("Add Process", MyFenvanorProcess.Name + " has been added", "Ok");
				await Navigation.PopAsync();
			}
			else if (result.Equals("Process Updated"))
			{
				await DisplayAlert("Add Process", MyFenvanorProcess.Name + " has been updated", "Ok");
				await Navigation.PopAsync();
			}
			else if (result.Equals("Process Add Failed"))
			{
				await DisplayAlert("Add Process", MyFenvanorProcess.Name + " could not be added", "Ok");
			}
			else
			{
				await DisplayAlert("Add Process", MyFenvanorProcess.Name + " could not be updated", "Ok");
			}
		}

		public async void OnDeleteProcess(object sender, EventArgs e)
		{
			// This DisplayAlert overload returns true for "Yes", so "No" leaves everything
			// unchanged.
			bool confirmed = await DisplayAlert("Delete", "Delete " + MyFenvanorProcess.Name, "Yes", "No");
			if (!confirmed)
			{
				return;
			}

			// Grid data on a new collection page is cleared before the delete is attempted,
			// whatever the delete's result.
			MultipleProcessCollectionPage collectionPage = new MultipleProcessCollectionPage();
			collectionPage.ClearAllGridData();

			if (MyFenvanorProcess.DeleteFenvanorProcess(MyFenvanorProcess.Id).Equals("Success"))
			{
				await DisplayAlert("Delete Process", MyFenvanorProcess.Name + " has been deleted", "Ok");
				await Navigation.PopAsync();
			}
			else
			{
				await DisplayAlert("Delete Process", MyFenvanorProcess.Name + " could not be deleted", "Ok");
			}
		}

		public async void OnAddObjectRelationship_Click(object sender, EventArgs e)
		{
			string result = "";
			FenvanorObjectViewModel obj = null;

			// With no selection, result stays empty, so the failure alert below is shown and obj
			// is never read.
			if (RelatedObject_Picker.SelectedIndex > -1)
			{
				// The picker's selected text is the key into objectIDs, turning the shown name
				// back into an object Id.
				obj = ObjectsVM.FindObjectWithID(objectIDs[RelatedObject_Picker.Items[RelatedObject_Picker.SelectedIndex]]);

				// A pair that is already linked is refused before AddRelatedObject runs, and this
				// early return also skips the list refresh.
				if (objrelVM.GetRelatedObjects(MyFenvanorProcess.Id).Any(relObj => relObj.Id == obj.Id))
				{
					await DisplayAlert("Process Relationship", obj.Name + " is already related to this process", "Ok");
					return;
				}

				result = objrelVM.AddRelatedObject(MyFenvanorProcess.Id, obj.Id);
			}

			if (result.Equals("Success"))
			{
				await DisplayAlert("Process Relationship", obj.Name + " has been added as a relationship", "Ok");
			}
			else
			{
				await DisplayAlert("Process Relationship", "Relationship could not be added", "Ok");
			}

			// Refreshes the related lists after success or failure so they match the stored
			// relationships.
			updateRelatedDictionaries();
		}

		public async void DeleteObjectRelationship_Click(object sender, EventArgs e)
		{
			int processId = MyFenvanorProcess.Id;
			string result = "";
			FenvanorObjectViewModel obj = null;

			if (RelatedObjects_ListView.SelectedIndex > -1)
			{
				obj = ObjectsVM.FindObjectWithID(relObjectsIDs[RelatedObjects_ListView.Items[RelatedObjects_ListView.SelectedIndex]]);
				// DeleteRelationship takes the object Id first and the process Id second, the
				// reverse of AddRelatedObject's order.
				result = objrelVM.DeleteRelationship(obj.Id, processId);
			}

			if (result.Equals("Success"))
			{
				await DisplayAlert("Process Relationship", obj.Name + " has been removed from the relationship", "Ok");
			}
			else
			{
				await DisplayAlert("Process Relationship", "Relationship could not be removed", "Ok");
			}

			updateRelatedDictionaries();
		}

		public async void AddResourceRelationship_Click(object sender, EventArgs e)
		{
			string result = "";
			FenvanorResourceViewModel res = null;

			if (RelatedResource_Picker.SelectedIndex > -1)
			{
				res = ResourceVM.FindResourceWithID(resourceIDs[RelatedResource_Picker.Items[RelatedResource_Picker.SelectedIndex]]);

				if (resrelVM.GetRelatedResources(MyFenvanorProcess.Id).Any(relObj => relObj.Id == res.Id))
				{
					await DisplayAlert("Process Relationship", res.Name + " is already related to this process", "Ok");
					return;
				}

				result = resrelVM.AddRelatedResource(MyFenvanorProcess.Id, res.Id);
			}

			if (result.Equals("Success"))
			{
				await DisplayAlert("Process Relationship", res.Name + " has been added as a relationship", "Ok");
			}
			else
			{
				await DisplayAlert("Process Relationship", "Relationship could not be added", "Ok");
			}

			updateRelatedDictionaries();
		}

		public async void DeleteResourceRelationship_Click(object sender, EventArgs e)
		{
			string result = "";
			// Replaces the shared resrelVM field with a fresh instance, which the refresh at the
			// end and later handlers then use.
			resrelVM = new ProcessResourceRelationshipViewModels();
			FenvanorResourceViewModel res = null;

			if (RelatedResources_ListView.SelectedIndex > -1)
			{
				// The selected related name is looked up through relResourcesIDs, and, as in the
				// object case, the resource Id is passed before the process Id.
				res = ResourceVM.FindResourceWithID(relResourcesIDs[RelatedResources_ListView.Items[RelatedResources_ListView.SelectedIndex]]);
				result = resrelVM.DeleteRelationship(res.Id, MyFenvanorProcess.Id);
			}

			if (result.Equals("Success"))
			{
				await DisplayAlert("Process Relationship", res.Name + " has been removed from the relationship", "Ok");
			}
			else
			{
				await DisplayAlert("Process Relationship", "Relationship could not be removed", "Ok");
			}

			updateRelatedDictionaries();
		}

		/// <summary>
		/// Repopulates both pickers from the full resource and object lists, preselecting the first
		/// entry when any exist so an Add press has a selection.
		/// </summary>
		private void initDictionaries()
		{
			RelatedResource_Picker.Items.Clear();
			resourceIDs = new Dictionary<string, int>();
			foreach (FenvanorResourceViewModel resource in ResourceVM.GetResources())
			{
				resourceIDs.Add(resource.Name, resource.Id);
				RelatedResource_Picker.Items.Add(resource.Name);
			}
			if (RelatedResource_Picker.Items.Count > 0)
			{
				RelatedResource_Picker.SelectedIndex = 0;
			}

			RelatedObject_Picker.Items.Clear();
			objectIDs = new Dictionary<string, int>();
			foreach (FenvanorObjectViewModel obj in ObjectsVM.GetObjects())
			{
				objectIDs.Add(obj.Name, obj.Id);
				RelatedObject_Picker.Items.Add(obj.Name);
			}
			if (RelatedObject_Picker.Items.Count > 0)
			{
				RelatedObject_Picker.SelectedIndex = 0;
			}
		}

		private void updateRelatedDictionaries()
		{
			RelatedResources_ListView.Items.Clear();
			relResourcesIDs = new Dictionary<string, int>();
			// Null resource entries are skipped without any cleanup, unlike null object entries
			// below.
			foreach (FenvanorResourceViewModel resource in resrelVM.GetRelatedResources(MyFenvanorProcess.Id))
			{
				if (resource != null)
				{
					relResourcesIDs.Add(resource.Name, resource.Id);
					RelatedResources_ListView.Items.Add(resource.Name);
				}
			}
			if (RelatedResources_ListView.Items.Count > 0)
			{
				RelatedResources_ListView.SelectedIndex = 0;
			}

			RelatedObjects_ListView.Items.Clear();
			relObjectsIDs = new Dictionary<string, int>();
			foreach (FenvanorObjectViewModel obj in objrelVM.GetRelatedObjects(MyFenvanorProcess.Id))
			{
				if (obj != null)
				{
					relObjectsIDs.Add(obj.Name, obj.Id);
					RelatedObjects_ListView.Items.Add(obj.Name);
				}
				else
				{
					// A null entry is a link to an object that no longer exists; that link is deleted.
					int processId = MyFenvanorProcess.Id;
					// Each null entry triggers a scan of every stored link for this process;
					// ToList reads the rows first, and a link is deleted when FindObjectWithID
					// returns null for its ObjectID.
					foreach (ProcessObjectRelationship link in App.SimDataDB.Table<ProcessObjectRelationship>().Where(c => c.ProcessID == processId).ToList())
					{
						if (ObjectsVM.FindObjectWithID(link.ObjectID) == null)
						{
							objrelVM.DeleteRelationship(link.ObjectID, processId);
						}
					}
				}
			}
			if (RelatedObjects_ListView.Items.Count > 0)
			{
				RelatedObjects_ListView.SelectedIndex = 0;
			}
		}
	}
}
