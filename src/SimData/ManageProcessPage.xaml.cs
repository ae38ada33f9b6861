using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
	public partial class ManageProcessPage : ContentPage
	{
        FenvanorProcessViewModels FenvanorProcesssVM;
		ObservableCollection<FenvanorProcessViewModel> FenvanorProcesss;
		Dictionary<string, Grid> gridTiles;
		/// <summary>
		/// When true, tapping a tile deletes that process instead of opening it for editing.
		/// </summary>
		bool deleteModeEnabled;

		public ManageProcessPage()
		{
			InitializeComponent();
            deleteModeEnabled = false;
            AddProcess.Clicked += AddProcessButtonClicked;
		}

        protected override void OnAppearing()
        {
            
			// The view model is also recreated in LoadProcesses; either way it is fresh on each
			// appearance.
			FenvanorProcesssVM = new FenvanorProcessViewModels();
            LoadProcesses();
        }

        public async void AddProcessButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EditProcessPropertiesPage());
            return;
        }
        /// <summary>
        /// Toggles delete mode and rebuilds the tiles so their colours reflect the mode.
        /// </summary>
        public void DeleteProcessButtonClick(object sender, EventArgs e)
        {
            // if delete mode is already on, turn delete mode off.
			if (deleteModeEnabled)
			{
                deleteModeEnabled = false;
                CreateGridTiles();
                AddProcess.Text = "Add Process";
                // The add button's handler is reattached so it adds processes again once delete
                // mode ends.
                AddProcess.Clicked += AddProcessButtonClicked;

                return;
			}
			else
			{
                deleteModeEnabled = true;
                CreateGridTiles();
                // The add button is blanked and detached in delete mode so it cannot start an add
                // while deleting.
                AddProcess.Text = "";
                AddProcess.Clicked -= AddProcessButtonClicked;
                
			}
            return;
        }
        public async void ReturnToMainButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
            return;
        }

        /// <summary>
        /// Loads a List of All Processes
        /// </summary>
        private void LoadProcesses()
        {
            FenvanorProcesssVM = new FenvanorProcessViewModels();
			FenvanorProcesss = FenvanorProcesssVM.GetProcesss();
			gridTiles = CreateGridTiles();
        }

        /// <summary>
        /// If Deletion mode enabled delete the process, if not go to the edit process page
        /// </summary>
        async void OnItemClicked(object sender, EventArgs e)
        {
			// StyleId holds the process Id set in CreateGridTiles.
			FenvanorProcessViewModel CurrentObject = FenvanorProcesssVM.FindProcessWithID(Int32.Parse(((Grid)sender).StyleId));
			// You must use the SQLite connection while using it or else there will be a crash
			using (var conn = new SQLiteConnection(App.SimDataDB.DatabasePath))
			{
				// Outside delete mode the tap opens the process for editing and nothing is
				// deleted.
				if (!deleteModeEnabled)
				{
					await Navigation.PushAsync(new EditProcessPropertiesPage(CurrentObject));
					return;
				}

				// Delete the Process
				if (await DisplayAlert("Delete", $"Delete {CurrentObject.Name}", "Yes", "No"))
				{
					// Deletion counts as successful only when the returned string equals
					// "Success"; any other result leaves the tiles unchanged.
					if (CurrentObject.DeleteFenvanorProcess(CurrentObject.Id).Equals("Success"))
					{
						await DisplayAlert("Delete Process", $"{CurrentObject.Name} has been deleted", "Ok");
						// Reloading rebuilds the tiles, so the deleted process's tile disappears
						// before the empty check below.
						LoadProcesses();
					}
					else
					{
						await DisplayAlert("Delete Process", $"{CurrentObject.Name} could not be deleted", "Ok");

					}

					// Check to see if there's anymore processes left, if not deactivate deletion mode
                    if(processGrid.Children.Count == 0)
                    {
						deleteModeEnabled = false;
						AddProcess.Text = "Add Process";
						AddProcess.Clicked += AddProcessButtonClicked;
                    }
				}
			}
        }

        /// <summary>
        /// Same five-per-row layout as the other manage pages, with yellow tiles and black text in
        /// delete mode and blue with white text otherwise.
        /// </summary>
        private Dictionary<string, Grid> CreateGridTiles()
        {
            Dictionary<string, Grid> gridDictionary = new Dictionary<string, Grid>();
            processGrid.Children.Clear();
            // Rows added after the page's first three are dropped too, so a rebuild adds only those it needs.
            while (processGrid.RowDefinitions.Count > 3) processGrid.RowDefinitions.RemoveAt(3);

            int y = 0;
            int x = 0;

            foreach (var process in FenvanorProcesss)
            {
                #region Defining the Grid
                var g = new Grid
                {
                    BackgroundColor = (deleteModeEnabled) ? Color.Yellow : Color.Blue,
                    Padding = 5
                };

                // This will be used to get the specific grid which was clicked
                g.StyleId = process.Id.ToString();

                g.Children.Add(new Label { Text = process.Name, TextColor = (deleteModeEnabled) ? Color.Black : Color.White }, 0, 0);
                g.Children.Add(new Label { Text = process.Id.ToString(), TextColor = (deleteModeEnabled) ? Color.Black : Color.White }, 0, 1);
                g.Children.Add(new Label { Text = process.Description, TextColor = (deleteModeEnabled) ? Color.Black : Color.White }, 0, 2);

                var singleClickHandler = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                singleClickHandler.Tapped += OnItemClicked;
                g.GestureRecognizers.Add(singleClickHandler);
                #endregion

                // Add the Grid to the Dictionary For later uses
                gridDictionary.Add(process.Id.ToString(), g);
                #region Create a Row if Necessary
                // Create a new Row if necessary
                if (y >= 3)
                {
                    // Create a new Row if trying to access one that doesn't exist yet.
                    if (x % 5 == 0)
                    {
                        processGrid.RowDefinitions.Add(new RowDefinition());
                    }
                }
                #endregion

                // Adding Grid to the tile grid
                processGrid.Children.Add(g, x % 5, y);

				// Tile index x gives column x % 5 and row x / 5, e.g. x = 12 lands at column 2,
				// row 2.
				x++;
				y = x / 5;
            }
            //Return the Dictionary for Further Use
            return gridDictionary;
        }

	}
}
