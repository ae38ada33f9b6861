/*
 * Row shape for a resource table: SQLite-assigned ResourceID and name.
 */
using SQLite;

namespace SimData.Models
{
  class Resource
  {
        [AutoIncrement, PrimaryKey]
        public int ResourceID { get; set; }
        public string ResourceName { get; set; }
    }
}
