/*
 * Row shape for a resource table: SQLite-assigned ResourceID, name and description.
 */
using SQLite;

namespace SimData.Models
{
  class FenvanorResource
  {
        [PrimaryKey, AutoIncrement] 
        public int ResourceID { get; set; }
        public string ResourceName { get; set; }
        public string Description { get; set; }
    }
}
