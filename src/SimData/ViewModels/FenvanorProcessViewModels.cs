/*
 * Keeps a cached, observable list of process view models sorted by name, filled on demand for id
 * lookups, plus bulk deletes that empty the process table and the two relationship tables.
 * GetProcesss rebuilds the cache. FindProcessWithID calls it only while the cache is still null
 * and otherwise searches the existing copies. The class also carries its own Id, Name and
 * Description properties with the same change-only notification as the single-process view model.
 */
using System.Collections.ObjectModel;
using System.Linq;

using SimData.Models;

namespace SimData.ViewModels
{
    /// <summary>Get Sim CAD Processes</summary>
    public class FenvanorProcessViewModels : ViewModelBase
    {
        /// <summary>
        /// Cache shared by GetProcesss and FindProcessWithID; null until the setter or GetProcesss
        /// fills it.
        /// </summary>
        private ObservableCollection<FenvanorProcessViewModel> fenvanorProcesss;
        private int id;
        public ObservableCollection<FenvanorProcessViewModel> FenvanorProcesss
        {
            get
            {
                return fenvanorProcesss;
            }
            set
            {
                fenvanorProcesss = value;
                RaisePropertyChanged("FenvanorProcesss");
            }
        }

        public ObservableCollection<FenvanorProcessViewModel> GetProcesss()
        {
            // The field is replaced directly, so the property's change notification is not raised,
            // even though the adds below go through its getter.
            fenvanorProcesss = new ObservableCollection<FenvanorProcessViewModel>();
            {
                foreach (var item in App.SimDataDB.Table<FenvanorProcess>().OrderBy(c => c.ProcessName))
                {
                    var temp = new FenvanorProcessViewModel();
                    temp.Id = item.ProcessIndex;
                    temp.Name = item.ProcessName;
                    temp.Description = item.Description;
                    FenvanorProcesss.Add(temp);
                }
            }

            return FenvanorProcesss;
        }

        /// <summary>
        /// Searches the cached list, so processes saved or deleted after the cache was built are
        /// not reflected until GetProcesss runs again. Returns the first match, or null when none
        /// matches.
        /// </summary>
        public FenvanorProcessViewModel FindProcessWithID(int ProcessIDToFind)
        {
            if (fenvanorProcesss == null)
            {
                GetProcesss();
            }

            foreach (var item in fenvanorProcesss)
            {
                if (item.Id == ProcessIDToFind)
                {
                    return item;
                }
            }
            return null;

        }

        public string DeleteAllFenvanorProcessModels()
        {
            string result = string.Empty;
            // Deletes row by row without a transaction and returns an empty string. Relationship
            // rows that point at deleted processes are not touched here; the two methods below
            // empty those tables.
            foreach (var item in App.SimDataDB.Table<FenvanorProcess>())
            {
                App.SimDataDB.Delete(item);
            }

            return result;
        }

        /// <summary>
        /// Empties the ProcessObjectRelationship table one row at a time. Like the other bulk
        /// deletes, it does not set App.bDataNeedsToBeSaved.
        /// </summary>
        public string DeleteAllObjProcessRelationships()
        {
            string result = string.Empty;
            foreach (var item in App.SimDataDB.Table<ProcessObjectRelationship>())
            {
                App.SimDataDB.Delete(item);
            }

            return result;
        }

        /// <summary>
        /// Empties the ProcessResourceRelationship table in the same row-by-row way and also
        /// returns an empty string.
        /// </summary>
        public string DeleteAllResProcessRelationships()
        {
            string result = string.Empty;
            foreach (var item in App.SimDataDB.Table<ProcessResourceRelationship>())
            {
                App.SimDataDB.Delete(item);
            }

            return result;
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                {
                    return;
                }
                id = value;

                RaisePropertyChanged("Id");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                {
                    return;
                }
                name = value;

                RaisePropertyChanged("Name");
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description == value)
                {
                    return;
                }
                description = value;

                RaisePropertyChanged("Description");
            }
        }

        private string name = string.Empty;
        private string description = string.Empty;
    }
}
