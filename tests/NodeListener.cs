using System;
using System.Collections.Concurrent;
using System.Linq;

using ArtNetNode;

namespace SOLNOTEC.Tests
{
    /// <summary>The node stand-in, and the sACN packets it received.</summary>
    internal sealed class NodeListener : IDisposable
    {
        /// <summary>
        /// Filled by the node's level callback. Receives and ReceivesAny both take from it, so each
        /// packet is looked at only once.
        /// </summary>
        private readonly BlockingCollection<Tuple<int, byte[]>> packets = new BlockingCollection<Tuple<int, byte[]>>();

        public NodeListener(string address, int port = 5568)
        {
            Node = new Node(address, "Node" + address.Split('.').Last(), port) { onLevels = (u, l) => packets.Add(Tuple.Create(u, l)) };
        }

        public Node Node { get; }

        /// <summary>Whether a packet for the universe, whose first levels are these, arrives within two seconds.</summary>
        public bool Receives(int universe, params byte[] levels)
        {
            Tuple<int, byte[]> packet;

            // Packets for other universes or levels are dropped. The loop ends only after two
            // seconds pass with no packet at all.
            while (packets.TryTake(out packet, 2000))
                if (packet.Item1 == universe && packet.Item2.Take(levels.Length).SequenceEqual(levels))
                    return true;

            return false;
        }

        /// <summary>Whether any packet arrives within the time.</summary>
        public bool ReceivesAny(int milliseconds)
        {
            // Drains what is already queued, so only packets arriving after the call count.
            while (packets.TryTake(out _)) { }

            return packets.TryTake(out _, milliseconds);
        }

        public void Dispose()
        {
            Node.Dispose();
        }
    }
}
