/*
 * Edits one resource's name and description and saves or deletes it through its view model. No
 * argument, or a null argument, starts a new resource with the delete button hidden; a resource
 * passed in fills the entry panels and shows delete. Save rejects blank names and names already
 * used by another resource, and leaves the page only when the save reports an add or update.
 */
using System;
using System.Linq;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
	public partial class EditResourcePropertiesPage : ContentPage
	{
		private FenvanorResourceViewModel MyFenvanorResource;

		public EditResourcePropertiesPage()
		{
			InitializeComponent();
			MyFenvanorResource = new FenvanorResourceViewModel();
			DeleteSelectedResource.IsVisible = false;
		}

		public EditResourcePropertiesPage(object fenvanorResource)
		{
			InitializeComponent();
			if (fenvanorResource == null)
			{
				MyFenvanorResource = new FenvanorResourceViewModel();
				DeleteSelectedResource.IsVisible = false;
			}
			else
			{
				MyFenvanorResource = (FenvanorResourceViewModel)fenvanorResource;
				ResourceNamePanel.Text = MyFenvanorResource.Name;
				ResourceDescriptionPanel.Text = MyFenvanorResource.Description;
				DeleteSelectedResource.IsVisible = true;
			}

			// Runs after both branches, so any collected data hides the delete button even for an
			// existing resource; the parameterless constructor skips this check.
			FenvanorCollectedDataViewModel collectedData = new FenvanorCollectedDataViewModel();
			if (collectedData.HasCollectedData())
			{
				DeleteSelectedResource.IsVisible = false;
			}
		}

		public void OnResourceNameFocused(object sender, EventArgs e)
		{
			// The placeholder is cleared only while it is still unchanged.
			if (ResourceNamePanel.Text.Equals("Enter Resource Name"))
			{
				ResourceNamePanel.Text = string.Empty;
			}
		}

		public void OnResourceDescFocused(object sender, EventArgs e)
		{
			if (ResourceDescriptionPanel.Text.Equals("Enter Resource Description"))
			{
				ResourceDescriptionPanel.Text = string.Empty;
			}
		}

		public async void OnSaveClickChanges(object sender, EventArgs e)
		{
			// A name made only of spaces trims to empty and is rejected before anything is written
			// to the view model.
			if (string.IsNullOrEmpty(ResourceNamePanel.Text) || string.IsNullOrEmpty(ResourceNamePanel.Text.Trim()))
			{
				await DisplayAlert("Save Resource", "The resource needs a name", "Ok");
				return;
			}

			MyFenvanorResource.Name = ResourceNamePanel.Text;
			MyFenvanorResource.Description = ResourceDescriptionPanel.Text;

			// The name comparison is exact and case-sensitive.
			FenvanorResourceViewModels resources = new FenvanorResourceViewModels();
			// Only another resource with the same name stops the save, because a matching Id is the
			// resource being edited.
			if (resources.GetResources() != null && resources.GetResources().Any(obj => obj.Name == MyFenvanorResource.Name && obj.Id != MyFenvanorResource.Id))
			{
				await DisplayAlert("Save Resource", MyFenvanorResource.Name + " already exists", "Ok");
				return;
			}

			// Only "Resource Added" and "Resource Updated" close the page; any string other than
			// "Resource Add Failed" is reported as an update failure.
			string result = MyFenvanorResource.SaveFenvanorResource(MyFenvanorResource);
			if (result.Equals("Resource Added"))
			{
				await DisplayAlert("Add Resource", MyFenvanorResource.Name + " has been added", "Ok");
				await Navigation.PopAsync();
			}
			else if (result.Equals("Resource Updated"))
			{
				await DisplayAlert("Add Resource", MyFenvanorResource.Name + " has been updated", "Ok");
				await Navigation.PopAsync();
			}
			else if (result.Equals("Resource Add Failed"))
			{
				await DisplayAlert("Add Resource", MyFenvanorResource.Name + " could not be added", "Ok");
			}
			else
			{
				await DisplayAlert("Add Resource", MyFenvanorResource.Name + " could not be updated", "Ok");
			}
		}

		public async void OnDeleteResource(object sender, EventArgs e)
		{
			bool confirmed = await DisplayAlert("Delete", "Delete " + MyFenvanorResource.Name, "Yes", "No");
			if (!confirmed)
			{
				return;
			}

			MultipleProcessCollectionPage collectionPage = new MultipleProcessCollectionPage();
			collectionPage.ClearAllGridData();

			// This resource's relationship to each process is removed before the resource delete,
			// and stays removed even if that delete fails.
			FenvanorProcessViewModels processes = new FenvanorProcessViewModels();
			ProcessResourceRelationshipViewModels resrelVM = new ProcessResourceRelationshipViewModels();
			// DeleteRelationship is called for every process, linked or not, with the resource Id
			// first and the process Id second.
			foreach (FenvanorProcessViewModel process in processes.GetProcesss())
			{
				resrelVM.DeleteRelationship(MyFenvanorResource.Id, process.Id);
			}

			if (MyFenvanorResource.DeleteFenvanorResource(MyFenvanorResource.Id).Equals("Success"))
			{
				await DisplayAlert("Delete Resource", MyFenvanorResource.Name + " has been deleted", "Ok");
				await Navigation.PopAsync();
			}
			else
			{
				await DisplayAlert("Delete Resource", MyFenvanorResource.Name + " could not be deleted", "Ok");
			}
		}
	}
}
