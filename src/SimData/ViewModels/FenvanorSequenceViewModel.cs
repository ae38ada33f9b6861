/*
 * Bindable wrapper around one row of the FenvanorSequence table, plus calls that read, save and
 * delete such rows through App.SimDataDB. Id, Name and Description raise change notices through
 * ViewModelBase when set to a new value, while PrimaryObjectID and PrimaryResourceID store
 * silently. Save and delete set App.bDataNeedsToBeSaved before touching the database, so the flag
 * is raised even when the write then fails. Lookups built on Single throw when a SequenceID
 * matches no row or several rows instead of returning null.
 */
using SimData.Models;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SimData.ViewModels
{
  public class FenvanorSequenceViewModel: ViewModelBase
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
                // Returning on an equal value keeps a change notice from firing when nothing
                // changed.
                if (id == value)
                {
                    return;
                }
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        string name = string.Empty;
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

        string description = string.Empty;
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

        private int primaryobjectID;
        public int PrimaryObjectID
        {
            get
            {
                return primaryobjectID;
            }
            set
            {
                if (primaryobjectID == value)
                {
                    return;
                }
                // Unlike Id, Name and Description, this setter raises no change notice, so bound
                // views are not told of the new value.
                primaryobjectID = value;
            }
        }

        private int primaryresourceID;
        public int PrimaryResourceID
        {
            get
            {
                return primaryresourceID;
            }
            set
            {
                if (primaryresourceID == value)
                {
                    return;
                }
                primaryresourceID = value;
            }
        }

        /// <summary>
        /// Builds a new view model from the row with the given SequenceID; only Id and Name are
        /// copied, so Description and the primary IDs stay at their defaults, and the instance this
        /// is called on is left untouched.
        /// </summary>
        public FenvanorSequenceViewModel GetFenvanorSequence(int sequenceID)
        {
           FenvanorSequenceViewModel returnsimcadsequence = new FenvanorSequenceViewModel();


            var table = App.SimDataDB.Table<FenvanorSequence>();
            // Single throws if no row or more than one row matches.
            var aModel = table.Where(c => c.SequenceID == sequenceID).Single();
            returnsimcadsequence.Id = aModel.SequenceID;
            returnsimcadsequence.Name = aModel.SequenceName;

            return returnsimcadsequence;
        }

        /// <summary>
        /// Returns the name of the row whose SequenceID matches, throwing through Single when none
        /// or several do.
        /// </summary>
        public string GetSequenceName(int SequenceIndex)
        {
            var table = App.SimDataDB.Table<FenvanorSequence>();
            var aModel = table.Where(c => c.SequenceID == SequenceIndex).Single();

            return aModel.SequenceName;

        }

        /// <summary>
        /// Upserts by Id: a row with that SequenceID is overwritten field by field, otherwise a new
        /// row is inserted. For example, Id 0 on a fresh view model normally matches no row, so it
        /// inserts. Any exception is swallowed and reported only as the returned text.
        /// </summary>
        public string SaveFenvanorSequence(FenvanorSequenceViewModel MyFenvanorSequence)
        {
            App.bDataNeedsToBeSaved = true;

            //Use the SQLite library to read the data
            //First check to see if the item exists
            //if yes, then update
            //if not, then add

            string result = string.Empty;

            try
            {
                // SingleOrDefault yields null when no row matches, which selects the insert
                // branch; a duplicate match still throws and lands in the catch.
                var existingObject = App.SimDataDB.Table<SimData.Models.FenvanorSequence>().Where(c => c.SequenceID == MyFenvanorSequence.Id).SingleOrDefault();
                if (existingObject != null)
                {
                    existingObject.SequenceName = MyFenvanorSequence.Name;
                    existingObject.Description = MyFenvanorSequence.Description;
                    existingObject.PrimaryObjectID = MyFenvanorSequence.PrimaryObjectID;
                    existingObject.PrimaryResourceID = MyFenvanorSequence.PrimaryResourceID;

                    App.SimDataDB.Update(existingObject);
                }
                else
                {
                    //we are doing a new insert
                    var newitem = new SimData.Models.FenvanorSequence
                    {
                        SequenceName = MyFenvanorSequence.Name,
                        Description= MyFenvanorSequence.Description,
                        PrimaryObjectID = MyFenvanorSequence.PrimaryObjectID,
                        PrimaryResourceID = MyFenvanorSequence.PrimaryResourceID
                    };
                    // sqlite-net fills newitem.SequenceID on insert, but that key is not copied
                    // back to MyFenvanorSequence, so its Id stays as it was.
                    App.SimDataDB.Insert(newitem);
                }

                result = "Success";
            }
            catch
            {
                result = "Sequence not saved";
            }

            return result;
        }


        /// <summary>
        /// Looks up the row outside the transaction, where Single throws uncaught if the ID is
        /// absent, then deletes it inside one; returns "Success" only when a row was removed,
        /// otherwise an empty string.
        /// </summary>
        public string DeleteFenvanorSequence(int FenvanorSequenceID)
        {
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;

            var existingObject = App.SimDataDB.Table<SimData.Models.FenvanorSequence>().Where(c => c.SequenceID == FenvanorSequenceID).Single();

            App.SimDataDB.RunInTransaction(() =>
            {
                // Delete returns the number of rows removed, so 0 leaves result empty.
                if (App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });
            return result;
        }

    }
}
