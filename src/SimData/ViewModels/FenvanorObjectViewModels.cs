/*
 * Keeps a cached, observable list of view models for every FenvanorObject row, sorted by name, and
 * offers lookups against both the cache and the database. GetObjects rebuilds the cache.
 * FindObjectWithID fills it on first use and then searches only the cached copies, so rows changed
 * later are not seen until GetObjects runs again. GetObjectWithId and
 * DeleteAllFenvanorObjectModels go straight to App.SimDataDB.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using SimData.Models;

namespace SimData.ViewModels
{
    /// <summary>Get Sim CAD Objects</summary>
    public class FenvanorObjectViewModels : ViewModelBase
    {
        /// <summary>
        /// Backing list shared by GetObjects and FindObjectWithID; null until the setter or
        /// GetObjects fills it.
        /// </summary>
        private ObservableCollection<FenvanorObjectViewModel> simcadobjects;
        public ObservableCollection<FenvanorObjectViewModel> FenvanorObjects
        {
            get
            {
                return simcadobjects;
            }
            set
            {
                simcadobjects = value;
                RaisePropertyChanged("FenvanorObjects");
            }
        }

        /// <summary>
        /// Rebuilds the cached list from the database sorted by ObjectName and assigns the field
        /// directly, so no FenvanorObjects change notification is raised.
        /// </summary>
        public ObservableCollection<FenvanorObjectViewModel> GetObjects()
        {
            simcadobjects = new ObservableCollection<FenvanorObjectViewModel>();
            {
                foreach (var item in App.SimDataDB.Table<FenvanorObject>().OrderBy(c => c.ObjectName))
                {
                    var temp = new FenvanorObjectViewModel();
                    temp.Id = item.ObjectID;
                    temp.Name = item.ObjectName;
                    temp.Description = item.Description;
                    simcadobjects.Add(temp);
                }
            }
            return simcadobjects;
        }

        /// <summary>
        /// Queries the table directly, bypassing the cache, and returns a fresh view model for the
        /// first row whose ObjectID matches, or null when none does.
        /// </summary>
        public FenvanorObjectViewModel GetObjectWithId(int ObjectIdToFind)
        {
            var query = App.SimDataDB.Table<FenvanorObject>().Where(c => c.ObjectID == ObjectIdToFind);
            foreach (var item in query)
            {
                if (item.ObjectID == ObjectIdToFind)
                {
                    return new FenvanorObjectViewModel()
                    {
                        Id = item.ObjectID,
                        Name = item.ObjectName,
                        Description = item.Description
                    };
                }
            }
            return null;

        }

        public FenvanorObjectViewModel FindObjectWithID (int ObjectIdToFind)
        {
            if (simcadobjects == null)
            {
                GetObjects();
            }

            // Linear search over the cache; with duplicate ids the first match in list order is
            // returned.
            foreach (var item in simcadobjects)
            {
                if (item.Id == ObjectIdToFind)
                {
                    return item;
                }
            }
            return null;

        }


        /// <summary>Used to delete multiple Objects</summary>
        public string DeleteAllFenvanorObjectModels()
        {
            string result = string.Empty;
            // Deletes rows one at a time with no transaction and returns an empty string once
            // done. It neither sets App.bDataNeedsToBeSaved nor clears the cached list.
            foreach (var item in App.SimDataDB.Table<FenvanorObject>())
            {
                App.SimDataDB.Delete(item);
            }

            return result;
        }
    }
}
