/*
 * Row shape for a sequence table: SQLite-assigned SequenceID, name, description, and primary
 * object and resource IDs.
 */
using SQLite;

namespace SimData.Models
{
  class FenvanorSequence
    {
        [PrimaryKey, AutoIncrement]
        public int SequenceID { get; set; }
        public string SequenceName { get; set; }
        public string Description { get; set; }
        public int PrimaryObjectID { get; set; }
        public int PrimaryResourceID { get; set; }

    }
}
