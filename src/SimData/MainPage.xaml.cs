/*
 * Home page of the app: it opens the management, collection, report and graph pages by pushing a
 * new instance of each onto the navigation stack, and it offers a two-step data reset. The reset
 * first asks whether to delete the collected data and the multi-process grid data. It asks whether
 * to also delete processes, objects and resources only after a Yes to the first question.
 */
using System;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			InitializeComponent();


			// Manage Page Bindings
			ClearData.Clicked += ClearDataClicked;
			// Sets the back button text that pages pushed from this one show, so they read "Home".
			NavigationPage.SetBackButtonTitle(this, "Home");

		}

		async void ClearDataClicked(object sender, EventArgs args) {

			// If else statement below is a boolean response from the userpage.
			if (await DisplayAlert("Clear Data", "Would you like to Clear all Data?", "Yes", "No")) {
				
				FenvanorCollectedDataViewModel CDataVM = new FenvanorCollectedDataViewModel();
				CDataVM.DeleteAllFenvanorCollectedData();

				MultipleProcessCollectionPage MP = new MultipleProcessCollectionPage();
				MP.ClearAllGridData();

				// This is reached only after the first Yes, so answering No here keeps processes,
				// objects and resources while the collected data is already gone.
				if (await DisplayAlert("Clear Resources", "Would you like to Clear all Processes, Objects, and Resources?", "Yes", "No")) {
					
					FenvanorProcessViewModels SPVM = new FenvanorProcessViewModels();
					SPVM.DeleteAllFenvanorProcessModels();

					FenvanorObjectViewModels SOVM = new FenvanorObjectViewModels();
					SOVM.DeleteAllFenvanorObjectModels();

					FenvanorResourceViewModels SRVM = new FenvanorResourceViewModels();
					SRVM.DeleteAllFenvanorResourceModels();
				}
			}
		}

		async void ManageProcessesTapped(object sender, EventArgs args)
		{
			// Each tap handler pushes a new page instance, so the target page starts with its own
			// fresh state.
			await Navigation.PushAsync(new ManageProcessPage());
		}

		async void SingleSequenceCollectionTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new SingleSequenceCollectionPage());
		}
		async void ViewReportsTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new ViewReportsPage());
		}



		async void EditSequencesTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new ManageSequencesPage());
		}



		async void ManageObjectsTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new ManageObjectsPage());
		}



		async void ManageResourcesTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new ManageResourcesPage());
		}


		async void DataGraphTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new GraphsPage());	
		}


		async void MultiProcessTapped(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new MultipleProcessCollectionPage());	
		}



	}
}
