using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace SOLNOTEC.Support
{
  /// <summary>
  /// A UDP socket: one that listens on a port of every address, or one that
  /// sends from a given address.
  /// </summary>
  public class SOLNOTECUdp : IDisposable
  {
    /// <summary>The address that listens on every address.</summary>
    public const string any = "0.0.0.0";

    /// <summary>Raised for each datagram that arrives, by where it came from.</summary>
    public Action<IPEndPoint, byte[]> onDataBytes;
    /// <summary>Raised when the socket, or the handler of what arrives, fails.</summary>
    public Action<string, Exception> onException;
    /// <summary>Raised with diagnostic messages.</summary>
    public Action<string> onConsole;

    #region "Declarations"

    private readonly string address;
    private readonly int port;
    /// <summary>
    /// Tracing starts on, so every datagram is logged until traceRx is set false.
    /// </summary>
    private bool trace = true;
    private bool running;
    private UdpClient client;
    private Thread receiver;
    #endregion

    #region "Constructors"

    public SOLNOTECUdp(string address, int port)
    {
      this.address = address;
      this.port = port;
    }
    #endregion

    #region "Properties"

    /// <summary>Whether what arrives is written to the console.</summary>
    public bool traceRx { get { return trace; } set { trace = value; } }

    /// <summary>Whether the socket is open.</summary>
    public bool IsRunning { get { return running; } private set { running = value; } }
    #endregion

    #region "Methods"

    /// <summary>
    /// Opens the socket: for <see cref="any"/>, bound to the port on every
    /// address and receiving in the background; otherwise, ready to send.
    /// </summary>
    public void Start()
    {
      onConsole?.Invoke(string.Format("SOLNOTECUdp/Start() - {0}:{1}", address, port));

      try
      {
        client = new UdpClient(AddressFamily.InterNetwork) { EnableBroadcast = true };

        if (address == any)
        {
          // ReuseAddress must be set before Bind; it lets other sockets bind the same port on this
          // machine too.
          client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
          client.Client.Bind(new IPEndPoint(IPAddress.Any, port));

          // The receive thread is a background thread, so it never keeps the process alive.
          receiver = new Thread(atReceive) { IsBackground = true };
          // The thread is handed the client itself, so it keeps its own reference after Stop nulls
          // the field.
          receiver.Start(client);
        }

        IsRunning = true;
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECUdp/Start()", e);
        // Closes whatever was opened before the failure and leaves IsRunning false.
        Stop();
      }
    }

    /// <summary>Sends one datagram.</summary>
    public void Send(byte[] data, IPEndPoint target)
    {
      // Before Start, or after Stop, client is null and nothing is sent.
      client?.Send(data, data.Length, target);
    }

    /// <summary>Closes the socket.</summary>
    public void Stop()
    {
      // This is cleared before Close so that the receive thread, whose blocked Receive then
      // throws, returns quietly instead of reporting the close as a failure.
      IsRunning = false;

      client?.Close();
      client = null;
    }

    public void Dispose()
    {
      Stop();
    }

    private void atReceive(object state)
    {
      var socket = (UdpClient)state;

      while (true)
      {
        IPEndPoint from = null;
        byte[] data;

        try
        {
          data = socket.Receive(ref from);
        }
        catch (Exception e)
        {
          if (!IsRunning)
          {
            // Closed.
            return;
          }

          if ((e as SocketException)?.SocketErrorCode == SocketError.ConnectionReset)
          {
            // An earlier send was refused; the socket still receives.
            continue;
          }

          onException?.Invoke("SOLNOTECUdp/atReceive()", e);
          // Any other receive error ends this thread for good, and callers see IsRunning go false.
          IsRunning = false;
          return;
        }

        if (traceRx)
        {
          onConsole?.Invoke(string.Format("SOLNOTECUdp/atReceive() - {0} bytes from {1}", data.Length, from));
        }

        try
        {
          // A handler that throws is reported, and receiving goes on.
          onDataBytes?.Invoke(from, data);
        }
        catch (Exception e)
        {
          onException?.Invoke("SOLNOTECUdp/atReceive()", e);
        }
      }
    }

    /// <summary>
    /// The directed broadcast address of each IPv4 interface that is up,
    /// loopback included, at the port.
    /// </summary>
    public static List<IPEndPoint> broadcastTargets(int port, Action<string> onConsole, Action<string, Exception> onException)
    {
      var targets = new List<IPEndPoint>();

      try
      {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
          // Loopback reports no status of its own.
          if (ni.OperationalStatus != OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
          {
            continue;
          }

          foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
          {
            if (ua.Address.AddressFamily != AddressFamily.InterNetwork)
            {
              continue;
            }

            byte[] ip = ua.Address.GetAddressBytes();
            byte[] mask = ua.IPv4Mask.GetAddressBytes();

            for (int i = 0; i < ip.Length; i++)
            {
              ip[i] = (byte)(ip[i] | ~mask[i]);
            }

            var target = new IPEndPoint(new IPAddress(ip), port);

            onConsole?.Invoke("SOLNOTECUdp/broadcastTargets() - " + ni.Name + " " + target);

            targets.Add(target);
          }
        }
      }
      catch (Exception e)
      {
        // A failure part way keeps the targets already collected.
        onException?.Invoke("SOLNOTECUdp/broadcastTargets()", e);
      }

      return targets;
    }
    #endregion
  }
}
