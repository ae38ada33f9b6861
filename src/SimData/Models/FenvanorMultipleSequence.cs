/*
 * Row shape for an sqlite-net table of named process, resource and object entries with
 * description, start and end times, duration, two visibility strings, a Reset flag and a ListID;
 * SQLite assigns itemID on insert.
 */
using SQLite;
using System;

namespace SimData.Models
{
  class FenvanorMultipleSequence
    {
        [PrimaryKey, AutoIncrement]
        public int itemID { get; set; }
        public string ProcessName { get; set; }
        public string ResourceName { get; set; }
        public string ObjectName { get; set; }
        public string Description { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public float duration { get; set; }
        public string StartVisibility { get; set; }
        public string EndVisibility { get; set; }
        public bool Reset { get; set; }
        public int ListID { get; set; }
    }
}
