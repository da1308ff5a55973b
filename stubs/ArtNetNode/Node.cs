// A stand-in for the DMX node (a device), not its firmware: it answers an
// ArtPoll with an ArtPollReply, and takes sACN (E1.31) data packets, printing
// the universe and the levels of each one whose levels changed.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ArtNetNode
{
    public class Node : IDisposable
    {
        public const int artNetPort = 6454;

        // Polls are broadcast, and the node hears them on loopback only.
        private static readonly IPAddress loopbackBroadcast = IPAddress.Parse("127.255.255.255");

        /// <summary>Raised for each sACN data packet, by its universe and levels.</summary>
        public Action<int, byte[]> onLevels;

        private readonly IPAddress address;
        private readonly string name;
        private readonly UdpClient polls;
        private readonly UdpClient replies;
        private readonly UdpClient data;
        private byte[] last = new byte[0];

        /// <param name="address">The loopback address the node answers from and takes sACN on.</param>
        /// <param name="name">The node's short name.</param>
        /// <param name="port">The sACN port.</param>
        public Node(string address, string name, int port)
        {
            this.address = IPAddress.Parse(address);
            this.name = name;

            polls = new UdpClient(AddressFamily.InterNetwork);
            polls.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            polls.Client.Bind(new IPEndPoint(loopbackBroadcast, artNetPort));

            replies = new UdpClient(new IPEndPoint(this.address, 0)) { EnableBroadcast = true };
            data = new UdpClient(new IPEndPoint(this.address, port));

            new Thread(() => receive(polls, poll)) { IsBackground = true }.Start();
            new Thread(() => receive(data, levels)) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            polls.Close();
            replies.Close();
            data.Close();
        }

        private static void receive(UdpClient client, Action<IPEndPoint, byte[]> handle)
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = null;
                    var packet = client.Receive(ref from);
                    handle(from, packet);
                }
            }
            catch (Exception)
            {
                // Closed.
            }
        }

        // An ArtPoll: "Art-Net", a zero, and OpCode 0x2000 low byte first.
        private void poll(IPEndPoint from, byte[] packet)
        {
            if (packet.Length < 10 || Encoding.ASCII.GetString(packet, 0, 8) != "Art-Net\0" || packet[8] != 0x00 || packet[9] != 0x20)
                return;

            var reply = new byte[239];
            Encoding.ASCII.GetBytes("Art-Net\0").CopyTo(reply, 0);
            reply[9] = 0x21;
            address.GetAddressBytes().CopyTo(reply, 10);
            reply[14] = artNetPort & 0xff;
            reply[15] = artNetPort >> 8;
            Encoding.ASCII.GetBytes(name.Length > 17 ? name.Substring(0, 17) : name).CopyTo(reply, 26);
            Encoding.ASCII.GetBytes("Art-Net node stand-in " + name).Take(63).ToArray().CopyTo(reply, 44);
            reply[173] = 1;
            new byte[] { 0x02, 0x00 }.Concat(address.GetAddressBytes()).ToArray().CopyTo(reply, 201);

            // Broadcast, as Art-Net's earlier versions do, so that every
            // controller listening on the port on loopback hears it.
            replies.Send(reply, reply.Length, new IPEndPoint(loopbackBroadcast, from.Port));
        }

        // An E1.31 data packet: the universe at 113, the property count at
        // 123, the start code at 125 and the levels after it.
        private void levels(IPEndPoint from, byte[] packet)
        {
            if (packet.Length < 126 || Encoding.ASCII.GetString(packet, 4, 9) != "ASC-E1.17")
                return;

            int universe = (packet[113] << 8) | packet[114];
            int count = Math.Min(((packet[123] << 8) | packet[124]) - 1, packet.Length - 126);
            var levels = packet.Skip(126).Take(count).ToArray();

            if (!levels.SequenceEqual(last))
            {
                last = levels;
                int shown = Array.FindLastIndex(levels, b => b != 0) + 1;
                Console.WriteLine("universe {0}: {1}", universe, shown == 0 ? "all 0" : string.Join(" ", levels.Take(shown)));
            }

            onLevels?.Invoke(universe, levels);
        }
    }
}
