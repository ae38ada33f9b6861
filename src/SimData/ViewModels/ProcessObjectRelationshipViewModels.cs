/*
 * Links processes to objects through ProcessObjectRelationship rows in App.SimDataDB.
 * ProcessObjectRelationshipViewModel only carries the three IDs of one link, and its setters raise
 * no notification. ProcessObjectRelationshipViewModels lists the objects linked to a process, adds
 * a link, and removes a link. Both add and delete set App.bDataNeedsToBeSaved before they touch
 * the database.
 */
using System;
using SimData.ViewModels;
using SQLite;
using System.Linq;
using System.Collections.ObjectModel;
using SimData.Models;

namespace SimData.ViewModels
{
    public class ProcessObjectRelationshipViewModel : ViewModelBase
    {
        #region variables
        int processid;
        int objectid;
        int relationshipid;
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
        public int ObjectID
        {
            get { return objectid; }
            set
            {
                if (objectid == value)
                    return;
                objectid = value;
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
    public class ProcessObjectRelationshipViewModels : ViewModelBase
    { 
        #region variables
        ObservableCollection<ProcessObjectRelationshipViewModel> simcadprocessobjectrelationship;
        #endregion
        #region definitions
        public ObservableCollection<ProcessObjectRelationshipViewModel> FenvanorProcessObjectRelationship
        {
            get { return simcadprocessobjectrelationship; }
            set
            {
                simcadprocessobjectrelationship = value;
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// Builds the result from every link row with this ProcessID, looking each object up
        /// through FenvanorObjectViewModels.FindObjectWithID. There is one entry per link, so a
        /// pair stored twice shows up twice.
        /// </summary>
        public ObservableCollection<FenvanorObjectViewModel> GetRelatedObjects(int ProcessID)
        {
            ObservableCollection<FenvanorObjectViewModel> relatedObjects = new ObservableCollection<FenvanorObjectViewModel>();
            FenvanorObjectViewModels objectsVM = new FenvanorObjectViewModels();
            // The property is reset to an empty collection here, and this method adds nothing to
            // it; callers get the separate relatedObjects list.
            FenvanorProcessObjectRelationship = new ObservableCollection<ProcessObjectRelationshipViewModel>();
            var links = App.SimDataDB.Table<ProcessObjectRelationship>();
            foreach (var link in links.Where(c => c.ProcessID == ProcessID))
            {
                relatedObjects.Add(objectsVM.FindObjectWithID(link.ObjectID));
            }
            return relatedObjects;
        }
        /// <summary>
        /// Returns "Success" on insert; any exception is swallowed and reported as "Relationship not
        /// saved".
        /// </summary>
        public string AddRelatedObject(int MyProcessID, int MyObjectID)
        {
            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;
            try
            {
                // No check for an existing identical link is made, so calling this twice with the
                // same pair stores two rows.
                App.SimDataDB.Insert(new ProcessObjectRelationship
                {
                    ProcessID = MyProcessID,
                    ObjectID = MyObjectID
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
        /// Removes only the first link that matches both IDs. An empty result means nothing was
        /// removed.
        /// </summary>
        public string DeleteRelationship(int objid, int procid)
        {
            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;
            // FirstOrDefault gives null when no link exists; then nothing is deleted.
            var existingObject =  App.SimDataDB.Table<ProcessObjectRelationship>().Where(c => c.ObjectID == objid && c.ProcessID == procid).FirstOrDefault();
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



}
