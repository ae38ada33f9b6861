/*
 * Reads and writes collected timing records in the SQLite database reached through App.SimDataDB,
 * and turns them into view models for display. FenvanorCollectedDataViewModel carries one record's
 * values and also provides the single-record operations: fetch by index, test whether any data
 * exists, save as an update or an insert, and delete. FenvanorCollectedDataViewModels builds
 * ordered lists of those records, either for one sequence or for every record. Saving sets
 * App.bDataNeedsToBeSaved. Most read paths swallow exceptions and fall back to false or a partial
 * list, while the delete methods let database exceptions reach the caller.
 */
using SimData.Models;
using SQLite;
using System;
using System.Linq;
using System.Xml.Serialization;
using SimData.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SimData.ViewModels
{
    /// <summary>
    /// Each instance keeps one record's values in plain fields. Its data methods talk to
    /// App.SimDataDB directly and never change the instance they are called on; Save reads from the
    /// view model passed in, and Get returns a new one.
    /// </summary>
    public class FenvanorCollectedDataViewModel : ViewModelBase
    {
        #region variables
        int DataIndex;
        int sequenceid;
        string comments = string.Empty;
        #endregion
        #region definitions
        int processid;
        int resourceID;
        int objectID;
        DateTime startTime;
        DateTime endTime;
        float duration;

        /// <summary>
        /// These setters only skip equal values and store the new one. None of them calls
        /// RaisePropertyChanged, so bindings are not told when these values change.
        /// </summary>
        public int Id
        {
            get { return DataIndex; }
            set
            {
                if (DataIndex == value)
                {
                    return;
                }
                DataIndex = value;
            }
        }
        public int SequenceID
        {
            get { return sequenceid; }
            set
            {
                if (sequenceid == value)
                {
                    return;
                }
                sequenceid = value;
            }
        }
        public string Comments
        {
            get { return comments; }
            set
            {
                if (comments == value)
                {
                    return;
                }
                comments = value;
            }
        }
        public int ProcessID
        {
            get { return processid; }
            set
            {
                if (processid == value)
                {
                    return;
                }
                processid = value;
            }
        }
        public int ResourceID
        {
            get { return resourceID; }
            set
            {
                if (resourceID == value)
                {
                    return;
                }
                resourceID = value;
            }
        }
        public int ObjectID
        {
            get { return objectID; }
            set
            {
                if (objectID == value)
                {
                    return;
                }
                objectID = value;
            }
        }
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                if (startTime == value)
                {
                    return;
                }
                startTime = value;
            }
        }
        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                if (endTime == value)
                {
                    return;
                }
                endTime = value;
            }
        }
        /// <summary>
        /// Duration is stored exactly as given; nothing here derives it from StartTime and EndTime.
        /// </summary>
        public float Duration
        {
            get { return duration; }
            set
            {
                if (duration == value)
                {
                    return;
                }
                duration = value;
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Single throws when no row, or more than one row, has this DataIndex.
        /// </summary>
        public FenvanorCollectedDataViewModel GetFenvanorCollectedData(int dataIndex)
        {
            // A fresh instance is filled and returned, so the instance this method is called on
            // keeps its own values.
            var theFenvanorCollectedData = new FenvanorCollectedDataViewModel();
            FenvanorCollectedData data = App.SimDataDB.Table<FenvanorCollectedData>().Single(c => c.DataIndex == dataIndex);

            {
                // All nine columns are copied one to one, with DataIndex becoming Id.
                theFenvanorCollectedData.Id = data.DataIndex;
                theFenvanorCollectedData.SequenceID = data.SequenceID;
                theFenvanorCollectedData.ProcessID = data.ProcessID;
                theFenvanorCollectedData.ObjectID = data.ObjectID;
                theFenvanorCollectedData.ResourceID = data.ResourceID;
                theFenvanorCollectedData.Comments = data.Comments;
                theFenvanorCollectedData.StartTime = data.StartTime;
                theFenvanorCollectedData.EndTime = data.EndTime;
                theFenvanorCollectedData.Duration = data.Duration;
            }
            return theFenvanorCollectedData;
        }

        /// <summary>
        /// Returns true only when at least one row has DataIndex above zero, so rows indexed 0 or
        /// below do not count. Any exception also yields false, so false can mean either no data or
        /// a table that could not be read.
        /// </summary>
        public bool HasCollectedData()
        {
            try
            {
                var ste = App.SimDataDB.Table<FenvanorCollectedData>();
                if ((ste.Where(c => c.DataIndex > 0).LongCount() > 0))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        public string SaveFenvanorCollectedData(FenvanorCollectedDataViewModel MyFenvanorCollectedData)
        {
            // The flag is raised before the write is tried, so it stays set even when the save
            // fails.
            App.bDataNeedsToBeSaved = true;
            string result = string.Empty;
            try
            {
                // Id picks the row. SingleOrDefault gives null when no row matches, which leads to
                // an insert. It throws when more than one row matches, and that exception lands in
                // the catch below.
                var reportItem = App.SimDataDB.Table<FenvanorCollectedData>().Where(m => m.DataIndex == MyFenvanorCollectedData.Id).SingleOrDefault();

                if (reportItem != null)
                {
                    reportItem.Comments = MyFenvanorCollectedData.Comments;
                    reportItem.ObjectID = MyFenvanorCollectedData.ObjectID;
                    reportItem.ResourceID = MyFenvanorCollectedData.ResourceID;
                    reportItem.ProcessID = MyFenvanorCollectedData.ProcessID;
                    reportItem.SequenceID = MyFenvanorCollectedData.SequenceID;
                    reportItem.StartTime = MyFenvanorCollectedData.StartTime;
                    reportItem.EndTime = MyFenvanorCollectedData.EndTime;
                    reportItem.Duration = MyFenvanorCollectedData.Duration;
                    // Update writes the modified row back, keyed by its own DataIndex.
                    App.SimDataDB.Update(reportItem);
                }
                else
                {
                    // The new row takes every field except Id. A view model with Id 42 and no row
                    // 42 therefore adds a row that does not get index 42 from this code.
                    App.SimDataDB.Insert(new FenvanorCollectedData
                    {
                        Comments = MyFenvanorCollectedData.Comments,
                        ObjectID = MyFenvanorCollectedData.ObjectID,
                        ResourceID = MyFenvanorCollectedData.ResourceID,
                        ProcessID = MyFenvanorCollectedData.ProcessID,
                        SequenceID = MyFenvanorCollectedData.SequenceID,
                        StartTime = MyFenvanorCollectedData.StartTime,
                        EndTime = MyFenvanorCollectedData.EndTime,
                        Duration = MyFenvanorCollectedData.Duration

                    });
                }
                result = "Success";
            }
            catch
            {
                // Any failure, including on update, is reported as "Data not saved"; only "Success"
                // means the write happened.
                result = "Data not saved";            }
            return result;
        }

        /// <summary>
        /// Single runs outside any try, so an index with no row throws to the caller. The result is
        /// "Success" only when Delete reports at least one row removed; otherwise it is an empty
        /// string.
        /// </summary>
        public string DeleteFenvanorCollectedData(int FenvanorCollectedDataID)
        {
            string result = string.Empty;
            var existingObject =  App.SimDataDB.Table<FenvanorCollectedData>().Single(c => c.DataIndex == FenvanorCollectedDataID);
            // The delete runs inside a transaction; result is captured by the lambda and set only
            // when a row was actually removed.
            App.SimDataDB.RunInTransaction(() =>
            {
                if (App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });
            return result;
        }

        /// <summary>
        /// Deletes every row one at a time. It does not set App.bDataNeedsToBeSaved, and it returns
        /// string.Empty in every case.
        /// </summary>
        public string DeleteAllFenvanorCollectedData()
        {
            string result = string.Empty;
            var ste = App.SimDataDB.Table<FenvanorCollectedData>();
            foreach (var _fenvanorCollectedData in ste)
            {
                App.SimDataDB.Delete(_fenvanorCollectedData);
            }
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Holds the list handed to views. Each GetSequenceSteps call replaces the list with a newly
    /// built one.
    /// </summary>
    public class FenvanorCollectedDataViewModels : ViewModelBase
    {
        #region variables
        ObservableCollection<FenvanorCollectedDataViewModel> fenvanorCollectedDatas;
        #endregion
        #region definitions
        /// <summary>
        /// The setter raises RaisePropertyChanged on every assignment, even when the same
        /// collection is assigned again.
        /// </summary>
        public ObservableCollection<FenvanorCollectedDataViewModel> FenvanorCollectedDatas
        {
            get { return fenvanorCollectedDatas; }
            set
            {
                fenvanorCollectedDatas = value;
                RaisePropertyChanged("FenvanorCollectedDatas");
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// Returns the rows of one sequence in ascending DataIndex order. For example, rows with
        /// DataIndex 7 and 2 in sequence 3 come back as 2, then 7.
        /// </summary>
        public ObservableCollection<FenvanorCollectedDataViewModel> GetSequenceSteps(int ParentSequenceID)
        {
            // Assigning first notifies views of an empty list; the rows are then added one by one
            // through the ObservableCollection.
            FenvanorCollectedDatas = new ObservableCollection<FenvanorCollectedDataViewModel>();
            try
            {
                var allsteps = App.SimDataDB.Table<FenvanorCollectedData>().Where(c => c.SequenceID == ParentSequenceID).OrderBy(c => c.DataIndex);
                foreach (var _step in allsteps)
                {
                    FenvanorCollectedDataViewModel Mystep = new FenvanorCollectedDataViewModel
                    {
                        Id = _step.DataIndex,
                        Comments = _step.Comments,
                        ObjectID = _step.ObjectID,
                        ResourceID = _step.ResourceID,
                        ProcessID = _step.ProcessID,
                        SequenceID = _step.SequenceID,
                        StartTime = _step.StartTime,
                        EndTime = _step.EndTime,
                        Duration = _step.Duration
                    };
                    FenvanorCollectedDatas.Add(Mystep);
                }
            }
            catch { }
            // Because exceptions are swallowed, a failure partway through returns the rows mapped
            // so far, and a failure at the start returns an empty list.
            return FenvanorCollectedDatas;
        }
        
        /// <summary>
        /// Same mapping and ordering as the overload above, but across all rows, whatever their
        /// SequenceID.
        /// </summary>
        public ObservableCollection<FenvanorCollectedDataViewModel> GetSequenceSteps()
        {
            FenvanorCollectedDatas = new ObservableCollection<FenvanorCollectedDataViewModel>();
            try
            {
                var allsteps = App.SimDataDB.Table<FenvanorCollectedData>().OrderBy(c => c.DataIndex);
                foreach (var _step in allsteps)
                {
                    FenvanorCollectedDataViewModel Mystep = new FenvanorCollectedDataViewModel
                    {
                        Id = _step.DataIndex,
                        Comments = _step.Comments,
                        ObjectID = _step.ObjectID,
                        ResourceID = _step.ResourceID,
                        ProcessID = _step.ProcessID,
                        SequenceID = _step.SequenceID,
                        StartTime = _step.StartTime,
                        EndTime = _step.EndTime,
                        Duration = _step.Duration
                    };
                    FenvanorCollectedDatas.Add(Mystep);
                }
            }
            catch { };
            return FenvanorCollectedDatas;
        }
        #endregion
    }
}
