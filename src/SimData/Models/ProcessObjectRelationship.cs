/*
 * Link row pairing a process ID with an object ID, keyed by SQLite.
 */
using SQLite;

namespace SimData.Models
{
  class ProcessObjectRelationship
  {
      [PrimaryKey, AutoIncrement]
      public int RelationshipID { get; set; }
      public int ProcessID{ get; set; }
      public int ObjectID { get; set; }

  }
}
