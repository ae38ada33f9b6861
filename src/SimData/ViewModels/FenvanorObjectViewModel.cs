/*
 * Holds one CAD object's id, name and description for binding, and reads, saves and deletes the
 * matching FenvanorObject row in App.SimDataDB. Each property setter returns early when the value
 * is unchanged, so change notifications fire only on real edits. The data methods are instance
 * methods but do not read this instance's fields; they take an id or another view model as input.
 * The save and delete paths set App.bDataNeedsToBeSaved before touching the table.
 */
using System;
using System.Linq;
using SimData.Models;

namespace SimData.ViewModels
{
    /// <summary>Get Sim CAD Object</summary>
    public class FenvanorObjectViewModel : ViewModelBase
    {
        private int id;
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

        private string name = string.Empty;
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

        private string description = string.Empty;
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

        /// <summary>
        /// Looks up the row whose ObjectID equals objectID and copies it into a new view model.
        /// Single throws when there is no match or more than one, and the empty catch turns that,
        /// or any other exception, into a null return.
        /// </summary>
        public FenvanorObjectViewModel GetFenvanorObject(int objectID)
        {
            try
            {
                var ObjForListView = new FenvanorObjectViewModel();

                var Obj = App.SimDataDB.Table<FenvanorObject>().Where(c => c.ObjectID == objectID).Single();

                ObjForListView.Id = Obj.ObjectID;
                ObjForListView.Name = Obj.ObjectName;
                ObjForListView.Description = Obj.Description;

                return ObjForListView;
            }
            catch
            {
            }

            return null;
        }


        public string SaveFenvanorObject(FenvanorObjectViewModel MyFenvanorObject)
        {
            // The flag is set before any work, so it stays true even when the update or insert
            // fails or throws.
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;
            try
            {
                //first check to see if we are updating an existing object
                var existingObject = App.SimDataDB.Table<FenvanorObject>().Where(c => c.ObjectID == MyFenvanorObject.Id).SingleOrDefault();

                // A view model whose Id matches an existing row updates that row. An Id with no
                // matching row, such as the default 0 when no row has that key, leads to an insert
                // instead.
                if (existingObject != null)
                {
                    //update this item
                    existingObject.ObjectName = MyFenvanorObject.Name;
                    // Only name and description are copied onto the found row; its key stays as it
                    // was.
                    existingObject.Description = MyFenvanorObject.Description;

                    //update
                    if (App.SimDataDB.Update(existingObject) == 1)
                    {
                        // Update returns the number of rows changed; only exactly one gives the
                        // success text, and any other count gives the failure text.
                        result = "Object Updated";
                    }
                    else
                    {
                        result = "Object Update Failed";
                    }
                }
                else
                {
                    //if the item doesn't exist need to add it
                    if (App.SimDataDB.Insert(new FenvanorObject()
                    {
                        ObjectName = MyFenvanorObject.Name,
                        Description = MyFenvanorObject.Description,
                    }) == 1)
                    {
                        // The insert copies only name and description; MyFenvanorObject.Id is not
                        // written to ObjectID.
                        result = "Object Added";
                    }
                    else
                    {
                        result = "Object Add Failed";
                    }
                }
            }
            catch
            {
                // Any exception during lookup, update or insert is reported as the plain string
                // Error rather than rethrown.
                result = "Error";
            }

            return result;
        }


        /// <summary>
        /// Deletes the row whose ObjectID matches inside a transaction. The lookup uses Single
        /// outside any try, so a missing or duplicated id throws to the caller. The result stays
        /// empty unless Delete reports at least one row removed.
        /// </summary>
        public string DeleteFenvanorObject(int FenvanorObjectID)
        {
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;

            var existingObject = App.SimDataDB.Table<FenvanorObject>().Where(c => c.ObjectID == FenvanorObjectID).Single();

            App.SimDataDB.RunInTransaction(() =>
            {
                if (App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });

            
            return result;
        }
    }
}
