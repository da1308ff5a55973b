using System;
using System.Text.RegularExpressions;
using Crestron.SimplSharp;

namespace SOLNOTEC.License
{
  /// <summary>
  /// The version of the control system the driver is running on, read off
  /// the control system's console.
  /// </summary>
  /// <remarks>
  /// The version is asked of the console until it has been read, at most
  /// three times, and is kept once it has been.
  /// </remarks>
  /// <example>
  /// `var HomeVersion = SOLNOTECHomeVersion.version();` returns the version,
  /// or an empty string where the control system would not give one.
  /// 
  /// `var isATLEAST = SOLNOTECHomeVersion.atLeast(3, 10, true);` returns
  /// whether the control system is at least that version, or the value
  /// passed in where the version is not known.
  /// </example>
  public static class SOLNOTECHomeVersion
  {
    /// <summary>
    /// Raised with diagnostic messages.
    /// </summary>
    public static Action<string> onConsole;
    /// <summary>
    /// Raised when the control system cannot be asked, by where and why.
    /// </summary>
    public static Action<string, Exception> onException;

    #region "Declarations"

    private static readonly object sync = new object();

    private static string homeVersion = string.Empty;

    private static int versionMajor;

    private static int versionMinor;

    private static int attempts;
    #endregion

    #region "Methods"

    /// <summary>
    /// The version of the control system, or an empty string where the
    /// control system would not give one.
    /// </summary>
    public static string version()
    {
      onConsole?.Invoke("SOLNOTECHomeVersion/version()");

      lock (sync)
      {
        atConsole();
        return homeVersion;
      }
    }

    /// <summary>
    /// Whether the control system is at least the version given.
    /// </summary>
    /// <remarks>
    /// Where the version is not known, the answer given is the one passed in.
    /// </remarks>
    /// <param name="major">The major of the version to be at least.</param>
    /// <param name="minor">The minor of the version to be at least.</param>
    /// <param name="unknown">What to answer where the version is not known.</param>
    /// <returns>Whether the control system is at least the version given.</returns>
    public static bool atLeast(int major, int minor, bool unknown = false)
    {
      onConsole?.Invoke(string.Format("SOLNOTECHomeVersion/atLeast() - {0}.{1} or greater", major, minor));

      lock (sync)
      {
        atConsole();

        // Where the version could not be read, the caller's answer stands.
        return homeVersion == string.Empty
          ? unknown
          : (versionMajor > major || versionMajor == major && versionMinor >= minor);
      }
    }
    #endregion

    #region Help Methods

    // Asks the control system unless the version is known or three
    // attempts have been made.
    private static void atConsole()
    {
      if (homeVersion != string.Empty || attempts >= 3)
      {
        return;
      }

      attempts++;

      onConsole?.Invoke(string.Format("SOLNOTECHomeVersion/atConsole() - Attempt #{0}", attempts));

      try
      {
        string response = string.Empty;

        bool valid = CrestronConsole.SendControlSystemCommand("validate", ref response);

        Match match = atVersion(response);

        onConsole?.Invoke(string.Format("SOLNOTECHomeVersion/atConsole() - Valid({0}): Success({1})", valid, match.Success));

        if (!match.Success)
        {
          // Left empty and asked again next time.
          return;
        }

        versionMajor = Int32.Parse(match.Groups[2].Value);
        versionMinor = Int32.Parse(match.Groups[3].Value);

        homeVersion = match.Groups[1].Value;
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECHomeVersion/atConsole().Catch ", e);
      }
    }

    private static Match atVersion(string response)
    {
      onConsole?.Invoke("SOLNOTECHomeVersion/atVersion()");

      // The first of the names whose line carries a version.
      foreach (string name in new[] {"Master", "CP4S"})
      {
        Match match = Regex.Match(response ?? string.Empty, Regex.Escape(name) + @".*v((\d+)\.(\d+)\.\d+)");

        if (match.Success)
        {
          return match;
        }
      }

      return Match.Empty;
    }
    #endregion
  }
}
