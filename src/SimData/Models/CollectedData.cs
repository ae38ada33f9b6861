/*
 * Row shape for an sqlite-net table of timed records, each tied by integer IDs to a sequence,
 * process, object and resource, with SQLite assigning DataIndex on insert.
 */
using SQLite;
using System;


namespace SimData.Models
{
  class CollectedData
    {
        [PrimaryKey, AutoIncrement] 
        public int DataIndex { get; set; }
        public int SequenceID { get; set; }
        public int ProcessID { get; set; }
        public int ObjectID { get; set; }
        public int ResourceID { get; set; }
        public DateTime StatTime { get; set; } 
        public DateTime EndTime { get; set; } 
        public float Duration { get; set; } 
        public string Comments { get; set; }
    }
}
