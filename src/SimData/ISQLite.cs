/*
 * Declares one method that supplies an SQLite connection for the data layer.
 */
using SQLite;

namespace SimData
{
  public interface ISQLite 
  {
     SQLiteConnection GetConnection();
  }

}
