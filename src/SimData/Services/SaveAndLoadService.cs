using System;
using System.IO;
using SimData.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(SaveAndLoadService))]
namespace SimData.Services
{
  /// <summary>
  /// Keeps text files in a SimData folder in the user's documents folder.
  /// </summary>
  public class SaveAndLoadService : ISaveAndLoad
  {
    /// <summary>
    /// Writes the text, replacing any file of that name, and returns the file's path.
    /// </summary>
    public string SaveText(string filename, string text)
    {
      string path = GetPath(filename);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, text);
      return path;
    }

    public string LoadText(string filename)
    {
      return File.ReadAllText(GetPath(filename));
    }

    static string GetPath(string filename)
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "SimData", filename);
    }
  }
}
