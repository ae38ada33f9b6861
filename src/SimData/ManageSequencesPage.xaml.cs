using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData
{
    public partial class ManageSequencesPage : ContentPage
    {
        FenvanorSequenceViewModels FenvanorSequencesVM;
        ObservableCollection<FenvanorSequenceViewModel> FenvanorSequences;
        Dictionary<string, Grid> gridTiles;
        public ManageSequencesPage()
        {
            InitializeComponent();
			AddSequence.Clicked += AddSequenceButtonClicked;
            // Unlike the other manage pages, the return button is wired here in code.
            ReturnToMain.Clicked += ReturnToMainButtonClicked;



        }

        /// <summary>
        /// Reloads each time the page appears so sequences edited or added elsewhere appear.
        /// </summary>
        protected override void OnAppearing()
        {
			LoadSequences();
        }

		public async void AddSequenceButtonClicked(object sender, EventArgs e)
		{
			// A null sequence tells the edit page to create a new sequence.
			await Navigation.PushAsync(new EditSequencePropertiesPage(null));
		}
		public async void ReturnToMainButtonClicked(object sender, EventArgs e)
        {
			await Navigation.PopToRootAsync();
		}

		/// <summary>
		/// Loads a List of All Sequences
		/// </summary>
		private void LoadSequences()
		{
			FenvanorSequencesVM = new FenvanorSequenceViewModels();
			FenvanorSequences = FenvanorSequencesVM.GetSequences();
			gridTiles = CreateGridTiles();
		}

		/// <summary>
		/// The tapped tile's StyleId holds the sequence Id, which is parsed back to look up the
		/// sequence.
		/// </summary>
		async void OnItemClicked(object sender, EventArgs e)
		{
			FenvanorSequenceViewModel currentSequence = null;
			Grid TappedGrid = (Grid)sender;

			currentSequence = FenvanorSequencesVM.GetSequenceWithID(Int32.Parse(TappedGrid.StyleId));
			using (var conn = new SQLiteConnection(App.SimDataDB.DatabasePath))
			{
				await Navigation.PushAsync(new EditSequencePropertiesPage(currentSequence));

			}
			return;
		}

		/// <summary>
		/// Creates the dictionary of grid tiles which are clickable
		/// </summary>
		private Dictionary<string, Grid> CreateGridTiles()
		{
			Dictionary<string, Grid> gridDictionary = new Dictionary<string, Grid>();
			sequenceGrid.Children.Clear();
			// Rows added after the page's first three are dropped too, so a rebuild adds only those it needs.
			while (sequenceGrid.RowDefinitions.Count > 3) sequenceGrid.RowDefinitions.RemoveAt(3);

			int y = 0;
			int x = 0;

			foreach (var sequence in FenvanorSequences)
			{
				#region Defining the Grid
				var g = new Grid
				{
					BackgroundColor = Color.Blue
				};

				// This will be used to get the specific grid which was clicked
				g.StyleId = sequence.Id.ToString();

				g.Children.Add(new Label { Text = sequence.Name }, 0, 0);
				g.Children.Add(new Label { Text = sequence.Description }, 0, 1);

				var gridTouchHandler = new TapGestureRecognizer
				{
					NumberOfTapsRequired = 1
				};
				gridTouchHandler.Tapped += OnItemClicked;
				g.GestureRecognizers.Add(gridTouchHandler);
				#endregion

				// Add the Grid to the Dictionary For later uses
				gridDictionary.Add(sequence.Id.ToString(), g);
				#region Create a Row if Necessary
				// Create a new Row if necessary
				if (y >= 3)
				{
					// Create a new Row if trying to access one that doesn't exist yet.
					if (x % 5 == 0)
					{
						sequenceGrid.RowDefinitions.Add(new RowDefinition());
					}
				}
				#endregion

				// Adding Grid to the tile grid
				sequenceGrid.Children.Add(g, x % 5, y);

				// Tile index x maps to column x % 5 and row x / 5, e.g. x = 16 goes to column 1,
				// row 3.
				x++;
				y = x / 5;
			}
			//Return the Dictionary for Further Use
			return gridDictionary;
		}

    }
}
