using System;

namespace SOLNOTEC.Support
{
  /// <summary>
  /// A flag that is set while its file is in a folder.
  /// </summary>
  /// <remarks>
  /// Once started, the file is looked for about once a second.
  /// </remarks>
  public class SOLNOTECFileFlag : IDisposable
  {
    /// <summary>Raised when the flag is set or cleared, by whether it is set.</summary>
    public Action<bool> onChanged;
    /// <summary>Raised when the file cannot be looked for.</summary>
    public Action<string, Exception> onException;

    #region "Declarations"

    private readonly string folderName;
    private readonly string fileName;
    private bool set;
    private SOLNOTECTimer watcher;
    #endregion

    #region "Constructors"

    public SOLNOTECFileFlag(string folder, string name)
    {
      folderName = folder;
      fileName = name;
    }
    #endregion

    #region "Properties"

    /// <summary>Whether the file was there when last looked for.</summary>
    public bool isSet { get { return set; } private set { set = value; } }
    #endregion

    #region "Methods"

    /// <summary>Reads whether the file is there, then watches it.</summary>
    public void Start()
    {
      atCheck();

      watcher = new SOLNOTECTimer(atCheck, 1.0, true) { onException = onException };
    }

    public void Dispose()
    {
      watcher?.Dispose();
      watcher = null;
    }

    private void atCheck()
    {
      bool present;

      try
      {
        present = SOLNOTECFile.Exists(folderName, fileName);
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECFileFlag/atCheck() - " + fileName, e);
        return;
      }

      if (present == isSet)
      {
        return;
      }

      isSet = present;

      onChanged?.Invoke(present);
    }
    #endregion
  }
}
