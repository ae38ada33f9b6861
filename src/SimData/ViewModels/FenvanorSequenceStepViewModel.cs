/*
 * Holds one sequence step for pages to bind and writes it to the app's shared connection,
 * App.SimDataDB, as a FenvanorSequenceStep row. Saving either updates the row matched by StepID or
 * inserts a new one, and deleting removes one row inside a transaction. Both set
 * App.bDataNeedsToBeSaved before touching the database, so the flag stays raised even when the
 * write then fails.
 */
using SimData.Models;
using System.Linq;

namespace SimData.ViewModels
{
  /// <summary>
  /// View model for one step of a sequence; Id and Description raise change notifications, the
  /// sequence, process, object and resource IDs do not.
  /// </summary>
  public class FenvanorSequenceStepViewModel : ViewModelBase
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

        /// <summary>
        /// Starts empty rather than null, so a new step saves an empty description unless one is
        /// set.
        /// </summary>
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

        public int SequenceID { get; set; }
        public int ProcessID { get; set; }
        public int PrimaryObjectID { get; set; }
        public int PrimaryResourceID { get; set; }

        /// <summary>
        /// Updates the row whose StepID matches Id, otherwise inserts a new row whose ID the
        /// database assigns.
        /// </summary>
        public string SaveFenvanorSequenceStep(FenvanorSequenceStepViewModel MyFenvanorSequenceStep)
        {
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;

            try
            {
                // A new view model has Id 0, which reaches the insert branch unless some row has
                // StepID 0. Two rows sharing a StepID make SingleOrDefault throw, and the catch
                // below reports that as not saved.
                var existingObject = App.SimDataDB.Table<FenvanorSequenceStep>().Where(c => c.StepID == MyFenvanorSequenceStep.Id).SingleOrDefault();
                if (existingObject != null)
                {
                    existingObject.SequenceID = MyFenvanorSequenceStep.SequenceID;
                    existingObject.ProcessID = MyFenvanorSequenceStep.ProcessID;
                    existingObject.PrimaryObjectID = MyFenvanorSequenceStep.PrimaryObjectID;
                    existingObject.PrimaryResourceID = MyFenvanorSequenceStep.PrimaryResourceID;
                    existingObject.Description = MyFenvanorSequenceStep.Description;

                    App.SimDataDB.Update(existingObject);
                }
                else
                {
                    // The Id is not copied, so the passed view model keeps its old Id after the
                    // insert; the new ID is only seen by reading the table again.
                    App.SimDataDB.Insert(new FenvanorSequenceStep
                    {
                        SequenceID = MyFenvanorSequenceStep.SequenceID,
                        ProcessID = MyFenvanorSequenceStep.ProcessID,
                        PrimaryObjectID = MyFenvanorSequenceStep.PrimaryObjectID,
                        PrimaryResourceID = MyFenvanorSequenceStep.PrimaryResourceID,
                        Description = MyFenvanorSequenceStep.Description
                    });
                }

                result = "Success";
            }
            catch
            {
                // Any exception from the lookup, update or insert ends here; only "Success" means
                // the row was written.
                result = "Step not saved";
            }

            return result;
        }

        /// <summary>
        /// Returns "Success" only when a row was deleted, otherwise an empty string.
        /// </summary>
        public string DeleteFenvanorSequenceStep(int FenvanorSequenceStepID)
        {
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;

            // Single throws before the transaction starts when the ID does not exist.
            var existingObject = App.SimDataDB.Table<FenvanorSequenceStep>().Where(c => c.StepID == FenvanorSequenceStepID).Single();

            App.SimDataDB.RunInTransaction(() =>
            {
                // RunInTransaction runs this lambda before returning, so result is already set
                // when the method returns it.
                if (App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });
            return result;
        }
  }
}
