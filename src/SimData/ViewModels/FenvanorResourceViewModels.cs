/*
 * Reads the resource table into view models and keeps the last list read. GetResources queries all
 * rows ordered by name, wraps each as a FenvanorResourceViewModel and stores the new collection.
 * FindResourceWithID searches that stored collection and loads it only if it was never loaded, so
 * rows added afterwards stay unseen until GetResources runs again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using SimData;
using SQLite;
using System.Linq;
using SimService;
using SimData.Models;
using Xamarin.Forms;

namespace SimData.ViewModels

{
	/// <summary>
	/// This class will contain the list of FenvanorResourceViewModel objects.  It's purpose is to perform database operations
	/// which deal with the list of resources which exist in the database, such as retreiving and deleting all objects.
	/// </summary>
	public class FenvanorResourceViewModels : ViewModelBase
    {
        private ObservableCollection<FenvanorResourceViewModel> fenvanorResources;
        public ObservableCollection<FenvanorResourceViewModel> FenvanorResources
        {
            get { return fenvanorResources; }
            set { fenvanorResources = value; RaisePropertyChanged("FenvanorResources"); }
        }

        public ObservableCollection<FenvanorResourceViewModel> GetResources()
        {
            // Sets the backing field, not the property, so no FenvanorResources change
            // notification is raised for the new collection.
            fenvanorResources = new ObservableCollection<FenvanorResourceViewModel>();
            var query = App.SimDataDB.Table<FenvanorResource>().OrderBy(c => c.ResourceName);

            foreach (var p in query)
            {
                // Copies the ResourceID, ResourceName and Description columns into Id, Name and
                // Description.
                FenvanorResourceViewModel resource = new FenvanorResourceViewModel()
                {
                    Id = p.ResourceID,
                    Name = p.ResourceName,
                    Description = p.Description,
                };
                FenvanorResources.Add(resource);
            }

            return FenvanorResources;
        }




        public FenvanorResourceViewModel FindResourceWithID(int ResourceIdToFind)
        {
            // Only a null cache triggers a load; an empty list from an earlier read is searched as
            // is and yields null.
            if (fenvanorResources == null)
            {
                GetResources();
            }
            foreach (var p in FenvanorResources)
            {
                if (p.Id == ResourceIdToFind)
                {
                    return (p);
                }
            }
            return null;
        }

        public string DeleteAllFenvanorResourceModels()
        {
            // Nothing assigns result, so this always returns an empty string.
            string result = string.Empty;
            var activities = App.SimDataDB.Table<FenvanorResource>();
            foreach (var activity in activities)
            {
                App.SimDataDB.Delete(activity);
            }
            return result;
        }
    }
}
