/*
 * Row shape tying a SQLite-assigned DefinitionID to a sequence, process, primary object and
 * primary resource, with a description.
 */
using SQLite;

namespace SimData.Models
{
  class SequenceDefinition
  {
      [PrimaryKey, AutoIncrement] 
      public int DefinitionID { get; set; }
      public int SequenceID { get; set; }
      public int ProcessID { get; set; }
      public int PrimaryObjectID { get; set; }
      public int PrimaryResourceID { get; set; }
      public string Description { get; set; }

    }
}
