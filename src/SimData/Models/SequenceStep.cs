/*
 * Row shape for a step table tying each SQLite-assigned StepID to a sequence, process, primary
 * object and primary resource, with a description.
 */
using SQLite;

namespace SimData.Models
{
  class SequenceStep
    {
        [PrimaryKey, AutoIncrement] 
        public int StepID { get; set; }
        public int SequenceID { get; set; }
        public int ProcessID { get; set; }
        public int PrimaryObjectID { get; set; }
        public int PrimaryResourceID { get; set; }
        public string Description { get; set; }
    }
}
