using System;

namespace SOLNOTEC.Support
{
  /// <summary>
  /// A log: while it is started, each message is displayed.
  /// </summary>
  public class SOLNOTECLogger
  {
    /// <summary>Where each message goes while the log is started.</summary>
    public Action<string> displayMessage;

    #region "Declarations"

    private bool started;
    #endregion

    #region "Methods"

    public void Start()
    {
      started = true;
    }

    public void Stop()
    {
      started = false;
    }

    /// <summary>Displays the message while the log is started.</summary>
    public void Log(string message)
    {
      if (started)
      {
        displayMessage?.Invoke(message);
      }
    }
    #endregion
  }
}
