using System;
using System.Reflection;
using SOLNOTEC.Support;

namespace SOLNOTEC.License
{
  /// <summary>
  /// The driver's debug switch.
  /// </summary>
  /// <seealso cref="SOLNOTECFileFlag" />
  /// <seealso cref="SOLNOTECLogger" />
  /// <seealso cref="SOLNOTECLicenseFiles" />
  /// <remarks>
  /// The switch is on when the module asked for it at start, or when one of
  /// two flag files is present in the force folder: one named by the
  /// driver's assembly, and one for all drivers. While it is on, the log is
  /// written.
  /// </remarks>
  public class SOLNOTECDebugSwitch : IDisposable
  {
    /// <summary>
    /// Raised when the switch turns on or off, by whether it is on.
    /// </summary>
    public Action<bool> onChanged;
    /// <summary>
    /// Raised when the flag files cannot be read, by the step and the failure.
    /// </summary>
    public Action<string, Exception> onException;
    /// <summary>
    /// Raised with diagnostic messages.
    /// </summary>
    public Action<string> onConsole;

    #region "Declarations"

    private SOLNOTECLogger logger = new SOLNOTECLogger();

    private bool switchedOn;

    private string versionText = SOLNOTECLicensePaths.cBadKey;

        // What the module announces itself as, and whether it does so at all.
        private Assembly driverAssembly;
    private string moduleName;
    private bool announce;

        private SOLNOTECFileFlag develFlag;
        private SOLNOTECFileFlag debugFlag;
    #endregion

    #region "Constructors"

    /// <summary>
    /// Constructs the switch for one driver's module.
    /// </summary>
    /// <param name="assembly">The driver's assembly.</param>
    /// <param name="module">The module announced, as the driver's name for it.</param>
    /// <param name="atStart">
    /// Whether the switch is on from the start, and the module announces
    /// itself when the switch starts.
    /// </param>
    public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
    {
      driverAssembly = assembly;
      moduleName = module;
      announce = atStart;

      // The log starts here, before Start() has read the version or begun watching any flag.
      isOn = atStart;

      if (isOn)
      {
        logOn();
      }
    }
    #endregion

    #region "Properties"

    /// <summary>The log this switch writes to once it is on.</summary>
    public SOLNOTECLogger Logger {
      get { return logger; }
      private
      set { logger = value; }
    }

    /// <summary>Whether debugging is on.</summary>
    public bool isOn {
      get { return switchedOn; }
      private
      set { switchedOn = value; }
    }

    /// <summary>The driver's version, as its source carries it, or a placeholder.</summary>
    public string driverVersion {
      get { return versionText; }
      private
      set { versionText = value; }
    }

    #endregion

    #region "Methods"

    /// <summary>Stops both flag watchers and stops the log behind the switch.</summary>
    public void Dispose()
    {
      onConsole?.Invoke("SOLNOTECDebugSwitch/Dispose()");

      develFlag?.Dispose();
      debugFlag?.Dispose();

      Logger?.Stop();
    }

    /// <summary>
    /// Reads the driver's version and watches the two flag files in the
    /// control system's file system.
    /// </summary>
    public void Start()
    {
      // The development flag is named by the assembly's simple name, not by moduleName.
      string module = driverAssembly.GetName().Name;

      versionText = SOLNOTECLicenseFiles.driverVersion(driverAssembly);

      // An empty version is shown as cBadKey in every console line.
      if (driverVersion == string.Empty)
      {
        versionText = SOLNOTECLicensePaths.cBadKey;
      }

      onConsole?.Invoke("SOLNOTECDebugSwitch/Start() - " + module);

      if (announce)
      {
        Crestron.SimplSharp.CrestronConsole.PrintLine(moduleName + "; " + driverVersion + ": Module identification");
      }

      develFlag = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cForce, module);
      debugFlag = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cForce, SOLNOTECLicensePaths.cAll);

            foreach (SOLNOTECFileFlag flag in new[] { develFlag, debugFlag })
            {
                // The handlers are set before each flag starts, so a change that the flag reports
                // on starting still reaches debugSwitch.
                flag.onException = onExceptionAction;
                flag.onChanged   = onChangedAction;

                flag.Start();
            }
        }

    /// <summary>The switch's log, forwarded.</summary>
    /// <seealso cref="SOLNOTECLogger.Log(string)" />
    public void Log(string message) 
    { 
            Logger.Log(message); 
    }
    #endregion

    #region "Helpers"

    private void debugSwitch()
    {
      onConsole?.Invoke("SOLNOTECDebugSwitch/debugSwitch()");

      // When announce is set, the switch stays on for the module's life, and the flags cannot turn
      // it off.
      bool on = announce || develFlag?.isSet == true || debugFlag?.isSet == true;

      // Only a real change prints a line, starts or stops the log, and raises onChanged, because
      // both flags report to this method separately.
      if (on == isOn)
      {
        // Nothing has changed.
        return;
      }

      Crestron.SimplSharp.CrestronConsole.PrintLine(moduleName + "; " + driverVersion + ": " + (on ? "On" : "Off"));

      isOn = on;

      if (on)
      {
        logOn();
      }
      else
      {
        Logger.Stop();
      }

      onChanged?.Invoke(on);
    }

    // Starts the log, and sends its messages to the console unless they
    // already go elsewhere.
    private void logOn()
    {
      Logger.Start();

      // An existing displayMessage is kept, so a handler set elsewhere is not replaced each time
      // the switch turns on.
      if (Logger.displayMessage == null)
      {
        Logger.displayMessage = onConsoleAction;
      }
    }

        // Each is forwarded, not wrapped.
        private void onExceptionAction(string message, Exception ex) { onException?.Invoke(message, ex); }
        /// <summary>
        /// The state a flag reports is not used. Both flags are read again because neither one
        /// alone decides the switch.
        /// </summary>
        private void onChangedAction  (bool on)                      { debugSwitch(); }
        private void onConsoleAction  (string message)               { Crestron.SimplSharp.CrestronConsole.PrintLine(moduleName + "; " + message); }
    #endregion
  }
}
