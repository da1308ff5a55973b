using System;
using System.Threading;

namespace SOLNOTEC.Support
{
  /// <summary>
  /// Calls back after a number of seconds, and again each time where it repeats.
  /// </summary>
  public class SOLNOTECTimer : IDisposable
  {
    /// <summary>Raised when the callback throws, by where and what.</summary>
    public Action<string, Exception> onException;

    #region "Declarations"

    private readonly Action callback;
    private Timer timer;
    #endregion

    #region "Constructors"

    /// <param name="action">What is called.</param>
    /// <param name="seconds">How long before each call.</param>
    /// <param name="repeat">Whether it is called again each time.</param>
    public SOLNOTECTimer(Action action, double seconds, bool repeat)
    {
      callback = action;

      var due = TimeSpan.FromSeconds(seconds);

      timer = new Timer(atTick, null, due, repeat ? due : Timeout.InfiniteTimeSpan);
    }
    #endregion

    #region "Methods"

    /// <summary>Stops the calls.</summary>
    public void Dispose()
    {
      timer?.Dispose();
      timer = null;
    }

    private void atTick(object state)
    {
      try
      {
        callback();
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECTimer/atTick()", e);
      }
    }
    #endregion
  }
}
