/*
 * Links processes to resources through ProcessResourceRelationship rows in App.SimDataDB. The list
 * class finds the resources linked to a process, adds a link, and deletes a link, and both changes
 * set App.bDataNeedsToBeSaved first. ProcessResourceRelationshipViewModel carries the IDs of one
 * link in fields whose setters raise no notification. The collection property is declared with
 * ProcessObjectRelationshipViewModel elements, and no method here reads or assigns it.
 */
using System;
using SimData.ViewModels;
using SQLite;
using System.Linq;
using System.Collections.ObjectModel;
using SimData.Models;

namespace SimData.ViewModels
{
    public class ProcessResourceRelationshipViewModels : ViewModelBase
    {
        #region variables
        ObservableCollection<ProcessObjectRelationshipViewModel> simcadprocessresourcerelationship;
        #endregion
        #region definitions
        public ObservableCollection<ProcessObjectRelationshipViewModel> FenvanorProcessResourceRelationship
        {
            get { return simcadprocessresourcerelationship; }
            set
            {
                simcadprocessresourcerelationship = value;
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// Each link row with this ProcessID adds whatever
        /// FenvanorResourceViewModels.FindResourceWithID returns for its ResourceID. The order
        /// follows the query's row order, and a duplicated link gives a duplicated entry.
        /// </summary>
        public ObservableCollection<FenvanorResourceViewModel> GetRelatedResources(int ProcessID)
        {
            ObservableCollection<FenvanorResourceViewModel> relatedResources = new ObservableCollection<FenvanorResourceViewModel>();
            FenvanorResourceViewModels resourcesVM = new FenvanorResourceViewModels();
            // The query is not wrapped in try, so a database exception here reaches the caller.
            var links = App.SimDataDB.Table<ProcessResourceRelationship>();
            foreach (var link in links.Where(c => c.ProcessID == ProcessID))
            {
                relatedResources.Add(resourcesVM.FindResourceWithID(link.ResourceID));
            }
            return relatedResources;
        }
        /// <summary>
        /// Returns "Success" on insert; any exception is swallowed and reported as "Relationship not
        /// saved". The save flag is set even if the insert throws.
        /// </summary>
        public string AddRelatedResource(int MyProcessID, int MyResourceID)
        {
            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;
            try
            {
                // No lookup for an existing identical link precedes the insert, so repeated calls
                // store repeated rows.
                App.SimDataDB.Insert(new ProcessResourceRelationship
                {
                    ProcessID = MyProcessID,
                    ResourceID = MyResourceID
                });
                result = "Success";
            }
            catch
            {
                result = "Relationship not saved";
            }
            return result;
        }

        /// <summary>
        /// Only the first matching link is deleted; an empty string means nothing was removed.
        /// </summary>
        public string DeleteRelationship(int resid, int procid)
        {
            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;
            // Null when no link matches; then nothing is deleted.
            var existingObject = App.SimDataDB.Table<ProcessResourceRelationship>().Where(c => c.ResourceID == resid && c.ProcessID == procid).FirstOrDefault();
            // The transaction wraps only the delete; the lookup above runs before it starts.
            App.SimDataDB.RunInTransaction(() =>
            {
                if (existingObject != null && App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Holds one process-to-resource link as three IDs. The setters skip equal values and otherwise
    /// just store them.
    /// </summary>
    public class ProcessResourceRelationshipViewModel:ViewModelBase
    {
        #region variables
        int processid, resourceid, relationshipid;

        #endregion
        #region definitions
        public int ProcessID
        {
            get { return processid; }
            set
            {
                if (processid == value)
                    return;
                processid = value;
            }
        }
        public int ResourceID
        {
            get { return resourceid; }
            set
            {
                if (resourceid == value)
                    return;
                resourceid = value;
            }
        }
        public int RelationshipID
        {
            get { return relationshipid; }
            set
            {
                if (relationshipid == value)
                    return;
                relationshipid = value;
            }
        }
        #endregion
    }



}
