/*
 * Holds one resource's id, name and description as change-notifying properties, and also loads,
 * saves and deletes FenvanorResource rows in App.SimDataDB by mapping those properties to a row's
 * ResourceID, ResourceName and Description. Save and delete read their values from a view-model
 * instance and report the outcome as a status string. The loaders return either a new view model
 * or just the name. Save and delete set App.bDataNeedsToBeSaved before they touch the table.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Xamarin.Forms;
using SimData.Models;

namespace SimData.ViewModels
{
    /// <summary>
    /// Serves both as a bindable row for one resource and as the service that reads and writes
    /// FenvanorResource rows through App.SimDataDB.
    /// </summary>
    public class FenvanorResourceViewModel : ViewModelBase
    {
        private int id;
        private string name = string.Empty;
        private string description = string.Empty;

        public int Id
        {
            get => id;
            set
            {
                // Returning early on an equal value means bound views get a PropertyChanged event
                // only for real changes, and Name and Description use the same guard.
                if (id == value)
                {
                    return;
                }
                id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                {
                    return;
                }
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (description == value)
                {
                    return;
                }
                description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
        
        public FenvanorResourceViewModel GetFenvanorResource(int resourceID)
        {
            // The result is a new instance, so the instance this method is called on stays
            // unchanged.
            FenvanorResourceViewModel fenvanorResourceView = new FenvanorResourceViewModel();
            try
            {
                // Single throws when no row or more than one row has this id, and the empty catch
                // turns either case, or any other query error, into a null return.
                var simObject = App.SimDataDB.Table<FenvanorResource>().Where(c => c.ResourceID == resourceID).Single();
                fenvanorResourceView.Id = simObject.ResourceID;
                fenvanorResourceView.Name = simObject.ResourceName;
                fenvanorResourceView.Description = simObject.Description;
                return fenvanorResourceView;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Unlike GetFenvanorResource, a missing or duplicated id throws to the caller here.
        /// </summary>
        public string GetResourceName(int ResourceIndex)
        {
            var simObject = App.SimDataDB.Table<FenvanorResource>().Where(c => c.ResourceID == ResourceIndex).Single();
            return simObject.ResourceName;
        }

        public string SaveFenvanorResource(FenvanorResourceViewModel MyFenvanorResource)
        {
            // The flag is set before the query runs, so it stays set even when the save ends in a
            // failure message or "Error".
            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;

            try
            {
                // SingleOrDefault gives null when no row has this id, and that case leads to an
                // insert. An Id of 0 or any unknown id therefore adds a new row, while two rows
                // sharing the id throw and give "Error".
                var existingObject = App.SimDataDB.Table<FenvanorResource>().Where(c => c.ResourceID == MyFenvanorResource.Id).SingleOrDefault();
                if ((existingObject != null))
                {
                    existingObject.ResourceName = MyFenvanorResource.Name;
                    existingObject.Description = MyFenvanorResource.Description;
                    // Update reports how many rows it changed, and only exactly one counts as
                    // success.
                    if (App.SimDataDB.Update(existingObject) == 1)
                    {
                        result = "Resource Updated";
                    }
                    else
                    {
                        result = "Resource Update Failed";
                    }
                }
                else
                {
                    // Id is not copied, so the new row's key comes from the database rather than
                    // from MyFenvanorResource.Id.
                    var Result = App.SimDataDB.Insert(new FenvanorResource()
                    {
                        ResourceName = MyFenvanorResource.Name,
                        Description = MyFenvanorResource.Description
                    });
                    if (Result == 1)
                    {
                        result = "Resource Added";
                    }
                    else
                    {
                        result = "Resource Add Failed";
                    }
                }
            }
            catch
            {
                result = "Error";
            }
            return result;
        }
        
        public string DeleteFenvanorResource(int FenvanorResourceID)
        {

            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;

            // This lookup sits outside any try, so a missing or duplicated id throws to the caller
            // after the save flag has already been set.
            var existingObject = App.SimDataDB.Table<FenvanorResource>().Where(c => c.ResourceID == FenvanorResourceID).Single();
            App.SimDataDB.RunInTransaction(() =>
            {
                if (App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });
            // An empty string means the transaction ran but Delete removed no row, and "Success"
            // is the only other value returned.
            return result;
        }
    }
}
