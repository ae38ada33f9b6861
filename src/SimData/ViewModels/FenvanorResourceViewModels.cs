using System;
using System.Collections.ObjectModel;
using System.IO;
using SimData;
using SQLite;
using System.Linq;
using SimService;
using Xamarin.Forms;

namespace SimData.ViewModels

{
	/// <summary>
	/// This class will contain the list of FenvanorResourceViewModel objects.  It's purpose is to perform database operations
	/// which deal with the list of resources which exist in the database, such as retreiving and deleting all objects.
	/// </summary>
	public class FenvanorResourceViewModels
	{

		/// <summary>
		/// The data access object will be the factory for creating the SQLite database at the specified directory,
		/// and provide the methods for saving, retrieving, updating, and deleting
		/// FenvanorResourceViewModel obects to and from the database.
		/// </summary>
		public ResourceModelDataAccess daos;

		/// <summary>
		/// Holds the list from the last GetResources call. Each call replaces it rather than adding
		/// to it.
		/// </summary>
		public ObservableCollection<FenvanorResourceViewModel> ResourcesList;

		/// <summary>
		/// When a FenvanorResourceViewModels object is created, the data access object will be created.
		/// The purpose of this is to create the SQLite database at the specified directory.
		/// </summary>
		public FenvanorResourceViewModels()
		{
			// Windows Phone keeps the database in a "simdb" folder under the app's local folder.
			// Other platforms use the projects folder under MyDocuments.
			if (Device.OS == TargetPlatform.WinPhone)
			{
				string docFolder = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, "simdb");

				// The folder has to exist before a database file can be created inside it.
				if (!Directory.Exists(docFolder))
				{
					Directory.CreateDirectory(docFolder);
				}

				string docPath = Path.Combine(docFolder, GlobalSettings.ResourceFileNameVM);

				daos = new ResourceModelDataAccess(docPath);

			}
			else
			{
				string docFolder = Path.Combine(
					Environment.GetFolderPath(
						Environment.SpecialFolder.MyDocuments),
					GlobalSettings.ProjectsFolderName);

				if (!Directory.Exists(docFolder))
				{
					Directory.CreateDirectory(docFolder);
				}

				string docPath = Path.Combine(docFolder, GlobalSettings.ResourceFileNameVM);

				daos = new ResourceModelDataAccess(docPath);
			}

		}

		/// <summary>
		/// Retrieves objects from the database and adds them to a list
		/// </summary>
		/// <returns></returns>
		public ObservableCollection<FenvanorResourceViewModel> GetResources()
		{
			// Reloads from the database on every call, so callers that call it twice query twice.
			ResourcesList = daos.GetResources();
			return ResourcesList;
		}
	}
}
