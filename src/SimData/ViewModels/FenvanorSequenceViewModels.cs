/*
 * Holds the list of sequence view models built from the FenvanorSequence table and finds entries
 * in it by Id. GetSequences refills the backing field directly and returns it through the
 * property. GetSequenceWithID loads the list on first use and afterwards searches only that cached
 * copy, so rows added to the table later are not seen until GetSequences runs again.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SimData.Models;

namespace SimData.ViewModels
{
  public class FenvanorSequenceViewModels:ViewModelBase
  {
    ObservableCollection<FenvanorSequenceViewModel> fenvanorSequences;

    public ObservableCollection<FenvanorSequenceViewModel> FenvanorSequences
    {
      get
      {
        return fenvanorSequences;
      }
      set
      {
        fenvanorSequences = value;
        RaisePropertyChanged("FenvanorSequences");
      }
    }

    /// <summary>
    /// Rebuilds the list from the table, sorted by name, replacing the old one without raising
    /// FenvanorSequences.
    /// </summary>
    public ObservableCollection<FenvanorSequenceViewModel> GetSequences()
    {
            fenvanorSequences = new ObservableCollection<FenvanorSequenceViewModel>();

                                      
            var table = App.SimDataDB.Table<SimData.Models.FenvanorSequence>();
            // Rows come back in name order, so rows named B then A are listed A, B.
            foreach (var aModel in table.OrderBy(c => c.SequenceName))
            {

                FenvanorSequenceViewModel iobject = new FenvanorSequenceViewModel()
                {
                    Id = aModel.SequenceID,
                    Name = aModel.SequenceName,
                    Description = aModel.Description,
                    PrimaryObjectID = aModel.PrimaryObjectID,
                    PrimaryResourceID = aModel.PrimaryResourceID
                };
                fenvanorSequences.Add(iobject);
            }

            return FenvanorSequences;

    }


        public FenvanorSequenceViewModel GetSequenceWithID(int SequenceToFind)
        {
            if (fenvanorSequences == null)
            {
                // have to get the data because it hasnt been procesed and saved yet
                GetSequences();
            }

            // Linear scan returning the first entry with a matching Id, or null when none has it.
            foreach (FenvanorSequenceViewModel item in fenvanorSequences)
            {
                if (item.Id == SequenceToFind)
                {
                    return item;
                }

            }

            return null;
        }

  }
}
