using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
    public partial class ManageResourcesPage : ContentPage
    {
        FenvanorResourceViewModels FenvanorResourcesVM;
        ObservableCollection<FenvanorResourceViewModel> FenvanorResources;
        Dictionary<string, Grid> gridTiles;
        public ManageResourcesPage()
        {
            InitializeComponent();
			AddResource.Clicked += AddResourceButtonClicked;

        }

        /// <summary>
        /// Reloads each time the page appears so changes saved on the edit page are shown.
        /// </summary>
        protected override void OnAppearing()
        {
			LoadResources();
        }

		public async void AddResourceButtonClicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new EditResourcePropertiesPage());

		}
		public async void ReturnToMainButtonClicked(object sender, EventArgs e)
        {
			await Navigation.PopToRootAsync();

		}

		/// <summary>
		/// Loads a List of All Resources
		/// </summary>
		private void LoadResources()
		{
			FenvanorResourcesVM = new FenvanorResourceViewModels();
			FenvanorResources = FenvanorResourcesVM.GetResources();
			gridTiles = CreateGridTiles();
		}

		/// <summary>
		/// Looks up the resource by the Id stored in the tapped tile's StyleId and opens it for
		/// editing.
		/// </summary>
		async void OnItemClicked(object sender, EventArgs e)
		{
			FenvanorResourceViewModel currentResource = null;
			Grid TappedGrid = (Grid)sender;

			currentResource = FenvanorResourcesVM.FindResourceWithID(Int32.Parse(TappedGrid.StyleId));
			using (var conn = new SQLiteConnection(App.SimDataDB.DatabasePath))
			{
				await Navigation.PushAsync(new EditResourcePropertiesPage(currentResource));

			}
			return;
		}

		/// <summary>
		/// Creates the dictionary of grid tiles which are clickable
		/// </summary>
		private Dictionary<string, Grid> CreateGridTiles()
		{
			Dictionary<string, Grid> gridDictionary = new Dictionary<string, Grid>();
			// Existing tiles are cleared first so repeated appearances do not add duplicates.
			resourceGrid.Children.Clear();
			// Rows added after the page's first three are dropped too, so a rebuild adds only those it needs.
			while (resourceGrid.RowDefinitions.Count > 3) resourceGrid.RowDefinitions.RemoveAt(3);

			int y = 0;
			int x = 0;

			foreach (var resource in FenvanorResources)
			{
				#region Defining the Grid
				var g = new Grid
				{
					BackgroundColor = Color.Blue,
					Padding = 5
				};

				// This will be used to get the specific grid which was clicked
				g.StyleId = resource.Id.ToString();

				g.Children.Add(new Label { Text = resource.Name, TextColor = Color.White }, 0, 0);
				g.Children.Add(new Label { Text = resource.Id.ToString(), TextColor = Color.White }, 0, 1);
				g.Children.Add(new Label { Text = resource.Description, TextColor = Color.White }, 0, 2);

				var gridTouchHandler = new TapGestureRecognizer
				{
					NumberOfTapsRequired = 1
				};
				gridTouchHandler.Tapped += OnItemClicked;
				g.GestureRecognizers.Add(gridTouchHandler);
				#endregion

				// Add the Grid to the Dictionary For later uses
				gridDictionary.Add(resource.Id.ToString(), g);
				#region Create a Row if Necessary
				// Create a new Row if necessary
				if (y >= 3)
				{
					// Create a new Row if trying to access one that doesn't exist yet.
					if (x % 5 == 0)
					{
						resourceGrid.RowDefinitions.Add(new RowDefinition());
					}
				}
				#endregion

				// Adding Grid to the tile grid
				resourceGrid.Children.Add(g, x % 5, y);

				// Column is x % 5 and row x / 5, so the 6th resource (x = 5) starts row 1 at
				// column 0.
				x++;
				y = x / 5;
			}
			//Return the Dictionary for Further Use
			return gridDictionary;
		}

    }
}
