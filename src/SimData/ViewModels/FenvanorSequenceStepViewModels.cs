/*
 * Loads FenvanorSequenceStep rows from App.SimDataDB into FenvanorSequenceStepViewModel items
 * ordered by StepID, either for one sequence or for every sequence. Each load first replaces the
 * FenvanorSequenceSteps property with a new collection and then fills it, so bound views see an
 * empty list followed by one add notification per step. The same collection is also returned to
 * the caller.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using SimData.Models;
using Plugin.Permissions;

namespace SimData.ViewModels
{
    public class FenvanorSequenceStepViewModels : ViewModelBase
    {
        private ObservableCollection<FenvanorSequenceStepViewModel> fenvanorSequenceSteps;
        public ObservableCollection<FenvanorSequenceStepViewModel> FenvanorSequenceSteps
        {
            get { return fenvanorSequenceSteps; }
            set { fenvanorSequenceSteps = value; RaisePropertyChanged("FenvanorSequenceSteps"); }
        }


        public ObservableCollection<FenvanorSequenceStepViewModel> GetSequenceSteps(int ParentSequenceID)
        {
            // Assigning the property raises PropertyChanged with the new empty collection. If a
            // query error is caught below, the list is left empty or partly filled instead of
            // holding the previous steps.
            FenvanorSequenceSteps = new ObservableCollection<FenvanorSequenceStepViewModel>();
            try
            {
                // A ParentSequenceID with no steps gives an empty collection rather than null.
                var query = App.SimDataDB.Table<FenvanorSequenceStep>().Where(c => c.SequenceID == ParentSequenceID).OrderBy(c => c.StepID);

                foreach (var p in query)
                {
                    FenvanorSequenceStepViewModel step = new FenvanorSequenceStepViewModel()
                    {
                        Id = p.StepID,
                        Description = p.Description,
                        PrimaryObjectID = p.PrimaryObjectID,
                        PrimaryResourceID = p.PrimaryResourceID,
                        ProcessID = p.ProcessID,
                        SequenceID = p.SequenceID
                    };
                    FenvanorSequenceSteps.Add(step);
                }
            } catch
            {                
            }
            return FenvanorSequenceSteps;
        }

        /// <summary>
        /// Uses the same mapping as the overload above but without the sequence filter, so steps
        /// from all sequences are mixed together in StepID order.
        /// </summary>
        public ObservableCollection<FenvanorSequenceStepViewModel> GetSequenceSteps()
        {
            FenvanorSequenceSteps = new ObservableCollection<FenvanorSequenceStepViewModel>();
            try
            {
                var query = App.SimDataDB.Table<FenvanorSequenceStep>().OrderBy(c => c.StepID);

                foreach (var p in query)
                {
                    FenvanorSequenceStepViewModel step = new FenvanorSequenceStepViewModel()
                    {
                        Id = p.StepID,
                        Description = p.Description,
                        PrimaryObjectID = p.PrimaryObjectID,
                        PrimaryResourceID = p.PrimaryResourceID,
                        ProcessID = p.ProcessID,
                        SequenceID = p.SequenceID
                    };
                    FenvanorSequenceSteps.Add(step);
                }
            }
            catch
            {
            }
            return FenvanorSequenceSteps;
        }
    }
}
