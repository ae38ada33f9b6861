/*
 * Row shape for a process table: SQLite-assigned ProcessIndex, name and description.
 */
using SQLite;

namespace SimData.Models
{
  public class Process
  {
        [PrimaryKey, AutoIncrement]
        public int ProcessIndex { get; set; }

        public string ProcessName { get; set; }
        public string Description { get; set; }
    }
}
