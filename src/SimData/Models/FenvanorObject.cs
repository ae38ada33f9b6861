/*
 * Row shape for an object table: SQLite-assigned ObjectID, name and description.
 */
using SQLite;

namespace SimData.Models
{
  public class FenvanorObject
  {
        [PrimaryKey, AutoIncrement]
        public int ObjectID { get; set; }
        public string ObjectName { get; set; }
        public string Description { get; set; }
    }
}
