/*
 * Declares two text calls keyed by file name, one saving and one loading.
 */
namespace SimData
{
  public interface ISaveAndLoad
  {
    string SaveText(string filename, string text);
    string LoadText(string filename);
  }
}
