using System;
using System.IO;
using System.Linq;

namespace SOLNOTEC.Support
{
  /// <summary>
  /// The control system's file system, as its own paths (/user/Data/...).
  /// </summary>
  /// <remarks>
  /// Every folder is taken under <see cref="Root"/>, the file system's root
  /// unless it is pointed elsewhere.
  /// </remarks>
  public static class SOLNOTECFile
  {
    #region "Declarations"

    private static string rootFolder = "/";
    #endregion

    #region "Properties"

    /// <summary>The folder the control system's paths are taken under.</summary>
    public static string Root { get { return rootFolder; } set { rootFolder = value; } }
    #endregion

    #region "Methods"

    /// <summary>Creates a folder, and those above it, where it is not there.</summary>
    public static void EnsureDirectory(string folder)
    {
      Directory.CreateDirectory(atPath(folder));
    }

    /// <summary>The names of the files in a folder that match a pattern; none where there is no folder.</summary>
    public static string[] List(string folder, string pattern)
    {
      string path = atPath(folder);

      if (!Directory.Exists(path))
      {
        return new string[0];
      }

      return Directory.GetFiles(path, pattern).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
    }

    /// <summary>Whether a file is in a folder.</summary>
    public static bool Exists(string folder, string name)
    {
      return File.Exists(atPath(folder, name));
    }

    /// <summary>Writes a file whole: a temporary file first, then moved into place.</summary>
    public static void WriteAtomic(string folder, string name, string content)
    {
      EnsureDirectory(folder);

      string path = atPath(folder, name);
      string temporary = path + ".tmp";

      File.WriteAllText(temporary, content);
      File.Move(temporary, path, true);
    }

    /// <summary>Removes a file, where it is there.</summary>
    public static void Delete(string folder, string name)
    {
      string path = atPath(folder, name);

      if (File.Exists(path))
      {
        File.Delete(path);
      }
    }

    private static string atPath(string folder, string name = "")
    {
      return Path.Combine(Root, (folder ?? string.Empty).TrimStart('/'), name);
    }
    #endregion
  }
}
