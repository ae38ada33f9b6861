/*
 * Link row pairing a process ID with a resource ID, with SQLite assigning RelationshipID.
 */
using SQLite;

namespace SimData.Models
{
  class ProcessResourceRelationship
  {
        [PrimaryKey, AutoIncrement]
        public int RelationshipID { get; set; }
      public int ProcessID { get; set; }
      public int ResourceID { get; set; }

    }
}
