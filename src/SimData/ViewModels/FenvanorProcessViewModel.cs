/*
 * Holds one process's id, name and description for binding, and reads, saves and deletes the
 * matching FenvanorProcess row, keyed by ProcessIndex, in App.SimDataDB. It uses the same
 * change-only setters and update-or-insert save as the object view model, but its lookups call
 * Single without a catch, so a missing index throws. Deletion also reaches into the static
 * MultipleProcessCollectionPage grids and removes entries that refer to the deleted process from
 * both of them.
 */
using System;
using System.Linq;
using Plugin.Permissions.Abstractions;
using SimData.Models;

namespace SimData.ViewModels
{
    /// <summary>Get Sim CAD Process</summary>
    public class FenvanorProcessViewModel : ViewModelBase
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
        /// Copies the row whose ProcessIndex equals processIndex into a new view model, with
        /// ProcessIndex becoming Id. Single throws when there is no match or more than one.
        /// </summary>
        public FenvanorProcessViewModel GetFenvanorProcess(int processIndex)
        {
            var ObjForListView = new FenvanorProcessViewModel();

            var Obj = App.SimDataDB.Table<FenvanorProcess>().Where(c => c.ProcessIndex == processIndex).Single();

            ObjForListView.Id = Obj.ProcessIndex;
            ObjForListView.Name = Obj.ProcessName;
            ObjForListView.Description = Obj.Description;

            return ObjForListView;
        }

        /// <summary>
        /// Returns just the name for a process index, throwing like GetFenvanorProcess on zero or
        /// several matches.
        /// </summary>
        public string GetProcessName(int ProcessIndex)
        {
            var process = App.SimDataDB.Table<FenvanorProcess>().Where(c => c.ProcessIndex == ProcessIndex).Single();
            return process.ProcessName;
        }

        public string SaveFenvanorProcess(FenvanorProcessViewModel MyFenvanorProcess)
        {
            // Set before the lookup, so it stays true when the save fails or throws.
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;
            try
            {
                //first check to see if we are updating an existing process
                var existingObject = App.SimDataDB.Table<FenvanorProcess>().Where(c => c.ProcessIndex == MyFenvanorProcess.Id).SingleOrDefault();

                // An Id with a matching ProcessIndex updates that row. Otherwise a new row is
                // inserted, for example from a view model whose Id is still its default 0 when no
                // row uses that index.
                if (existingObject != null)
                {
                    //update this item
                    existingObject.ProcessName = MyFenvanorProcess.Name;
                    existingObject.Description = MyFenvanorProcess.Description;

                    //update
                    if (App.SimDataDB.Update(existingObject) == 1)
                    {
                        // Update returns the row count; only exactly one counts as success.
                        result = "Process Updated";
                    }
                    else
                    {
                        result = "Process Update Failed";
                    }
                }
                else
                {
                    //if the item doesn't exist need to add it
                    if (App.SimDataDB.Insert(new FenvanorProcess()
                    {
                        ProcessName = MyFenvanorProcess.Name,
                        Description = MyFenvanorProcess.Description,
                    }) == 1)
                    {
                        // The insert copies only name and description; MyFenvanorProcess.Id is not
                        // written to ProcessIndex.
                        result = "Process Added";
                    }
                    else
                    {
                        result = "Process Add Failed";
                    }
                }
            }
            catch
            {
                // Any exception in lookup, update or insert becomes the string Error.
                result = "Error";
            }

            return result;
        }


        /// <summary>
        /// Deletes the process row, then removes matching entries from both grids. The row is
        /// fetched with Single before anything is removed, and its ProcessName is still read from
        /// that fetched instance after the delete to match grid entries.
        /// </summary>
        public string DeleteFenvanorProcess(int FenvanorProcessID)
        {
            App.bDataNeedsToBeSaved = true;

            string result = string.Empty;

            var existingObject = App.SimDataDB.Table<FenvanorProcess>().Where(c => c.ProcessIndex == FenvanorProcessID).Single();

            App.SimDataDB.RunInTransaction(() =>
            {
                // The result stays empty unless Delete removes at least one row; the grid clean-up
                // below runs either way.
                if (App.SimDataDB.Delete(existingObject) > 0)
                {
                    result = "Success";
                }
            });

            // Grid rows are matched on ProcessID; after RemoveAt the loop index steps back, so the
            // row that moves into the removed one's place is checked too.
            for (int x = 0; x < MultipleProcessCollectionPage.ProcessesGrid.Count; x++)
            {
                if (MultipleProcessCollectionPage.ProcessesGrid[x].ProcessID == FenvanorProcessID)
                {
                    MultipleProcessCollectionPage.ProcessesGrid.RemoveAt(x--);
                }
            }

            // The second grid is matched on ProcessName rather than id, so every entry with the
            // same name is removed; here too the index steps back after each removal.
            for(int x = 0; x < MultipleProcessCollectionPage.ProcessesGridVM.Count; x++)
            {
                if(MultipleProcessCollectionPage.ProcessesGridVM[x].ProcessName == existingObject.ProcessName)
                {
                    // Before the entry is removed, every entry with a larger ListID is shifted
                    // down by one to close the gap. For example, with ListIDs 1, 2, 3 and the
                    // entry at 2 removed, the entry at 3 becomes 2.
                    foreach (var item in MultipleProcessCollectionPage.ProcessesGridVM)
                    {
                        // The entry being removed is never greater than itself, so its own ListID
                        // stays unchanged while this comparison reads it on each pass.
                        if(item.ListID > MultipleProcessCollectionPage.ProcessesGridVM[x].ListID)
                        {
                            item.ListID -= 1;
                        }
                    }
                    MultipleProcessCollectionPage.ProcessesGridVM.RemoveAt(x--);
                }
            }

            return result;
        }
    }
}
