using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
    public partial class ManageObjectsPage : ContentPage
    {
        FenvanorObjectViewModels FenvanorObjectsVM;
        ObservableCollection<FenvanorObjectViewModel> simcadobjects;
        Dictionary<string, Grid> gridTiles;

        /// <summary>
        /// Only the add handler is wired here; the tiles get their tap handlers when they are
        /// built.
        /// </summary>
        public ManageObjectsPage()
        {
            InitializeComponent();
			AddObject.Clicked += AddObjectButtonClicked;
        }

        /// <summary>
        /// Reloads on every appearance so edits made on a pushed page show when the user navigates
        /// back.
        /// </summary>
        protected override void OnAppearing()
        {
            LoadObjects();
        }

		public async void AddObjectButtonClicked(object sender, EventArgs e)
		{
			// A null model tells the edit page to create a new object rather than edit one.
			await Navigation.PushAsync(new EditObjectPropertiesPage(null));
		}
		public async void ReturnToMainButtonClicked(object sender, EventArgs e)
        {
			await Navigation.PopToRootAsync();
		}
        /// <summary>
        /// Loads a list of all objects
        /// </summary>
        public void LoadObjects()
        {
            FenvanorObjectsVM = new FenvanorObjectViewModels();
            simcadobjects = FenvanorObjectsVM.GetObjects();
            gridTiles = CreateGridTiles();
        }

        /// <summary>
        /// The tile's StyleId holds the object Id as a string, so parsing it recovers the Id for
        /// the lookup.
        /// </summary>
        async void OnItemClicked(object sender, EventArgs e)
        {
			FenvanorObjectViewModel SVM = null;
			Grid TappedGrid = (Grid)sender;
            SVM = FenvanorObjectsVM.GetObjectWithId(Int32.Parse(TappedGrid.StyleId));

            // You must use the SQLite connection while using it or else there will be a crash

            using (var conn = new SQLiteConnection(App.SimDataDB.DatabasePath))
            {
				await Navigation.PushAsync(new EditObjectPropertiesPage(SVM));

            }
            return;
        }

        /// <summary>
        /// Creates the dictionary of grid tiles which are clickable
        /// </summary>
        private Dictionary<string, Grid> CreateGridTiles()
        {
            Dictionary<string, Grid> gridDictionary = new Dictionary<string, Grid>();
            // Old tiles are removed first so a reload does not stack duplicates.
            objectGrid.Children.Clear();
            // Rows added after the page's first three are dropped too, so a rebuild adds only those it needs.
            while (objectGrid.RowDefinitions.Count > 3) objectGrid.RowDefinitions.RemoveAt(3);

            int y = 0;
            int x = 0;

            foreach (var obj in simcadobjects)
            {
                #region Defining the Grid
                var g = new Grid
                {
                    Padding = 5,
                    BackgroundColor = Color.Blue
                };

                // This will be used to get the specific grid which was clicked
                g.StyleId = obj.Id.ToString();

                g.Children.Add(new Label { Text = obj.Name, TextColor = Color.White }, 0, 0);
				g.Children.Add(new Label { Text = obj.Id.ToString(), TextColor = Color.White }, 0, 1);
				g.Children.Add(new Label { Text = obj.Description, TextColor = Color.White }, 0, 2);

                var gridTouchHandler = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                gridTouchHandler.Tapped += OnItemClicked;
                g.GestureRecognizers.Add(gridTouchHandler);
                #endregion

                // Add the Grid to the Dictionary For later uses
                gridDictionary.Add(obj.Id.ToString(), g);
                #region Create a Row if Necessary
                // Create a new Row if necessary
                if (y >= 3)
                {
                    // Create a new Row if trying to access one that doesn't exist yet.
                    if (x % 5 == 0)
                    {
                        objectGrid.RowDefinitions.Add(new RowDefinition());
                    }
                }
                #endregion

                // Adding Grid to the tile grid
                objectGrid.Children.Add(g, x % 5, y);

				// Tile index x maps to column x % 5 and row x / 5, e.g. the 8th tile (x = 7) goes
				// to column 2, row 1.
				x++;
				y = x / 5;
            }
            //Return the Dictionary for Further Use
            return gridDictionary;
        }

    }
}
