using System;
using System.Net;
using System.Text;

namespace SOLNOTEC.Devices
{
  /// <summary>
  /// An Art-Net node, read from its ArtPollReply.
  /// </summary>
  /// <seealso href="https://art-net.org.uk/" />
  public class DmxNode
  {
    private int ports;

    private string address = string.Empty;
    private string name = string.Empty;
    private string longName = string.Empty;
    private string mac = string.Empty;

    /// <summary>An empty node, filled as an answer is read.</summary>
    public DmxNode() { }

    /// <summary>Where the node is, as the address it answered from.</summary>
    public string Address { get { return address; } private set { address = value; } }

    /// <summary>
    /// The node's short name.
    /// </summary>
    public string Name { get { return name; } private set { name = value; } }

    /// <summary>The node's long name.</summary>
    public string LongName { get { return longName; } private set { longName = value; } }

    /// <summary>
    /// The node's MAC address, where the node says it.
    /// </summary>
    public string MAC { get { return mac; } private set { mac = value; } }

    /// <summary>How many ports the node reports, where it does.</summary>
    public int Ports { get { return ports; } private set { ports = value; } }

    /// <summary>
    /// The node's address, followed by its short name where it has one.
    /// </summary>
    public override string ToString()
    {
      return Name == string.Empty ? Address : Address + " (" + Name + ")";
    }

    /// <summary>
    /// Reads one Art-Net packet as a node's answer, or declines a packet
    /// that is not one.
    /// </summary>
    /// <param name="source">Where the packet came from.</param>
    /// <param name="packet">What arrived.</param>
    internal static DmxNode read(IPEndPoint source, byte[] packet)
    {
      try
      {
        // Shorter than this is not an answer to be read.
        if (source == null || packet == null || packet.Length < 44)
        {
          return null;
        }

        // The name "Art-Net", its null terminator, and OpCode 0x2100 sent
        // low byte first, which names the packet an ArtPollReply.
        if (Encoding.ASCII.GetString(packet, 0, 7) != "Art-Net" || packet[7] != 0)
        {
          return null;
        }

        if ((packet[8] | (packet[9] << 8)) != 0x2100)
        {
          return null;
        }

        var node = new DmxNode();

        // The node's address is the one the packet arrived from.
        node.Address = source.Address.ToString();

        // The names are zero-padded fields, read to their end.
        node.Name = bytesToString(packet, 26, 18);
        // A packet that ends before byte 108 gives a long name that is cut short or empty.
        node.LongName = bytesToString(packet, 44, 64);

        // A shorter packet does not say how many ports the node has, and
        // the node is still returned.
        if (packet.Length >= 174)
        {
          // Read high byte first, unlike the OpCode.
          node.Ports = (packet[172] << 8) | packet[173];
        }

        if (packet.Length >= 207)
        {
          // Six bytes from 201, shown as colon-separated hex pairs, such as 00:1A:2B:3C:4D:5E.
          node.MAC = BitConverter.ToString(packet, 201, 6).Replace('-', ':');
        }

        return node;
      }
      catch
      {
        // A packet that cannot be read is declined.
        return null;
      }
    }

    // One of the fixed-length, zero-padded strings Art-Net names things in,
    // read to its end, which is either where it says or the end it has.
    private static string bytesToString(byte[] packet, int start, int length)
    {
      // For example, a 50-byte packet gives the long name only the 6 bytes from 44.
      int n = Math.Min(length, packet.Length - start);
      if (n <= 0)
      {
        return string.Empty;
      }

      string s = Encoding.ASCII.GetString(packet, start, n);

      int end = s.IndexOf('\0');
      // Trim also drops spaces left around the name.
      return (end < 0 ? s : s.Substring(0, end)).Trim();
    }
  }
}
