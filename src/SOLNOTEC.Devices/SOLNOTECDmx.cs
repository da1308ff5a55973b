/*
 * Drives DMX lights over the network: it keeps one 512-slot level buffer, fills it from placed
 * DmxLight fixtures or single-slot writes, and sends it to one address and universe as a streaming
 * ACN (E1.31) data packet over UDP. Link sets the target and creates or retires lights 1 to count,
 * LightDmx places a light on a free slot range, and StageLight and setSlot write levels and send.
 * After the first send a timer resends the buffer every keepAliveSeconds. Find separately
 * broadcasts Art-Net polls and collects replying nodes. The sync lock guards the buffer, lights,
 * sender, endpoint and sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;

namespace SOLNOTEC.Devices {
    public class   SOLNOTECDmx : SOLNOTECBaseActions {
        public    SOLNOTECDmx() {
        }

        public const int defaultPort = 5568;
        public const int slots = 512;
        public const int universeMin = 1;
        public const int universeMax = 63999;
        public const int lightsMax = 170;
        public const int artNetPort = 6454;
        /// <summary>
        /// Sent by Find to each broadcast target; replies are recognised by their first eight
        /// bytes.
        /// </summary>
        private static readonly byte[] pollPayload = { (byte)'A', (byte)'r', (byte)'t', (byte)'-', (byte)'N', (byte)'e', (byte)'t', 0x00, 0x00, 0x20, 0x00, 0x0E, 0x00, 0x00 };
        private static readonly byte[] acnPacketIdentifier = { (byte)'A', (byte)'S', (byte)'C', (byte)'-', (byte)'E', (byte)'1', (byte)'.', (byte)'1', (byte)'7', 0x00, 0x00, 0x00 };
        private byte[] lastPacket;
        public List<DmxLight> Lights { get { lock (sync) { return lights.ToList(); } } }

        private int  universeNumber = 1;
        public int Universe { get { return universeNumber; } }
        private void setUniverse(int value) { universeNumber = value; }

        private int  portNumber = defaultPort;
        public int Port { get { return portNumber; } }
        private void setPort(int value) { portNumber = value; }

        private int  priority = 100;
        public int Priority { get { return priority; } set { priority = value; } }

        private string sourceName = "SOLNOTECDmx";
        public string SourceName { get { return sourceName; } set { sourceName = value; } }

        /// <summary>
        /// Seconds between repeated sends once something has been sent; zero or less means no
        /// keep-alive timer is started.
        /// </summary>
        private double keepAlive = 1.0;
        public double keepAliveSeconds { get { return keepAlive; } set { keepAlive = value; } }

        /// <summary>
        /// Written into each packet and advanced by one per built packet, wrapping from 255 to 0 as
        /// a byte.
        /// </summary>
        private byte sequence;
        /// <summary>
        /// Set by the first SendPacket that does not throw; Link and LightDmx only resend when it
        /// is true, so nothing goes out before a StageLight or setSlot call.
        /// </summary>
        private bool sent;
        public bool hasSent { get { return sent; } }
        private IPEndPoint endpoint;
        private SOLNOTECUdp sender;
        private SOLNOTECTimer keepAliveTimer;
        public byte[] LastPacket { get { return lastPacket; } }
        private void setLastPacket(byte[] value) { lastPacket = value; }

        private readonly object sync = new object();

        private List<DmxLight> lights = new List<DmxLight>();

        /// <summary>
        /// Current level of each slot; slot n is held at index n-1.
        /// </summary>
        private readonly byte[] levels = new byte[slots];

        /// <summary>
        /// A random 16-byte identifier made per instance and copied into every packet.
        /// </summary>
        private readonly byte[] cid = Guid.NewGuid().ToByteArray();

        public override void Dispose() {
            onConsole?.Invoke("SOLNOTECDmx Dispose");

            try {
                DeInit();
            } catch (Exception ex) {
                onException?.Invoke("SOLNOTECDmx Dispose", ex);
            }
        }

        public void setConsole(Action<string> console) {
            onConsole = console;

            onConsole?.Invoke("SOLNOTECDmx setConsole");

            lock (sync) {
                foreach (DmxLight light in lights) {
                    light.onConsole = console;
                }
            }
        }

        /// <summary>
        /// Checks address, universe and count before touching any state, so an invalid call leaves
        /// the previous link running; onEnd still fires through finally.
        /// </summary>
        public void Link(string address, int port, int universe, int count) {
            int index;
            List<DmxLight> added;
            List<DmxLight> updated;
            IPAddress ip;

            onConsole?.Invoke($"SOLNOTECDmx Link address {address} port {port} universe {universe} count {count}");
            try {
                onBegin?.Invoke();

                if (!IPAddress.TryParse((address ?? string.Empty).Trim(), out ip)) {
                    onInvalidIP?.Invoke();
                    return;
                }

                if (universe < universeMin || universe > universeMax) {
                    onError?.Invoke($"Universe must be in range {universeMin}-{universeMax}");
                    return;
                }

                if (count < 1 || count > lightsMax) {
                    onError?.Invoke($"Count must be in range 1-{lightsMax}");
                    return;
                }

                // An out-of-range port is replaced rather than rejected; for example port 0 links
                // to 5568.
                if (port <= 0 || port > 65535) {
                    port = defaultPort;
                }

                added = new List<DmxLight>();
                updated = new List<DmxLight>();

                bool resend;

                // DeInit drops the old sender and timer before the new sender is built, so
                // relinking never leaves two senders; the timer is recreated by the next
                // SendPacket.
                lock (sync) {
                    DeInit();

                    Address = ip.ToString();
                    setPort(port);
                    setUniverse(universe);
                    endpoint = new IPEndPoint(ip, port);
                    sender = new SOLNOTECUdp(Address, port) { onException = onException };

                    sender.Start();

                    // Numbers 1 to count are ensured: a missing light is created and reported as
                    // added, and a retired one is made available again, its levels rewritten and
                    // reported as updated.
                    for (index = 1; index <= count; index++) {
                        DmxLight light;

                        light = lights.FirstOrDefault(b => b.Number == index);

                        if (light == null) {
                            light = new DmxLight(this, index) { onConsole = onConsole, onException = onException };
                            lights.Add(light);
                            added.Add(light);
                        }
                        else if (light.isAvailable == false) {
                            light.isAvailable = true;
                            writeLight(light);
                            updated.Add(light);
                        }
                    }

                    // Lights above count have their slots zeroed and are marked unavailable, not
                    // removed; every one of them is reported as updated, even if it already was
                    // unavailable.
                    foreach (DmxLight stale in lights.Where(b => b.Number > count)) {
                        clearLight(stale);

                        stale.isAvailable = false;
                        updated.Add(stale);
                    }

                    isLinked = true;
                    isOnline = true;
                    resend = sent;
                }

                foreach (DmxLight light in added) {
                    onAdd?.Invoke(light);
                }

                foreach (DmxLight light in updated) {
                    onUpdate?.Invoke(light);
                }

                // The new target only receives the buffer now if something was sent before;
                // otherwise it waits for the first StageLight or setSlot.
                if (resend) {
                    SendPacket();
                }
            } catch (Exception ex) {
                onException?.Invoke("SOLNOTECDmx Link", ex);
            }
            finally {
                onEnd?.Invoke();
            }
        }

        /// <summary>
        /// Returns an empty string on success or a message saying why the placement was refused;
        /// refusals change nothing.
        /// </summary>
        internal string LightDmx(DmxLight lightIn, int topSlot, DmxFixture fixture) {
            int slot;
            bool resend;

            onConsole?.Invoke($"SOLNOTECDmx LightDmx lightIn {lightIn.ID} topSlot {topSlot} fixture {fixture}");

            if (fixture == null) {
                return "Valid fixtures are " + string.Join(", ", DmxFixture.names());
            }

            if (topSlot < 1 || topSlot > slots) {
                return $"Top channel must be in range 1-{slots}";
            }

            // The fixture must end within 512 slots: topSlot 510 with a 4-channel fixture ends at
            // 513 and is refused, while topSlot 509 ends exactly at 512.
            if (topSlot + fixture.Channels - 1 > slots) {
                return $"Fixture {fixture} at channel {topSlot} exceeds {slots}";
            }

            lock (sync) {
                // Each slot the fixture would take is compared with every other placed light's
                // range Start to Start+Channels-1; the light's own old range is skipped so it can
                // move over itself.
                foreach (DmxLight other in lights.Where(b => b.isPlaced && b != lightIn)) {
                    for (slot = topSlot; slot < topSlot + fixture.Channels; slot++) {
                        if (slot >= other.Start && slot < other.Start + other.Channels) {
                            return $"Channel {slot} conflicts with {other.Name} occupying {other.Start}-{other.Start + other.Channels - 1}";
                        }
                    }
                }

                // Clearing first zeroes the old range, which still uses the previous Start and
                // Channels, before place moves the light.
                clearLight(lightIn);
                lightIn.place(topSlot, fixture);
                writeLight(lightIn);

                resend = sent;
            }

            if (resend) {
                SendPacket();
            }

            return string.Empty;
        }

        private void DeInit() {
            onConsole?.Invoke("SOLNOTECDmx DeInit");

            keepAliveTimer?.Dispose();
            keepAliveTimer = null;

            SOLNOTECUdp udp = sender;
            sender = null;

            if (udp != null) {
                udp.Stop();
                udp.Dispose();
            }
        }

        /// <summary>
        /// Collects Art-Net nodes for about the given number of seconds and returns a fresh list;
        /// on an error it returns whatever was found so far.
        /// </summary>
        public List<DmxNode> Find(int seconds = 2) {
            List<DmxNode> nodes;
            SOLNOTECUdp udp;

            onConsole?.Invoke($"SOLNOTECDmx Find seconds {seconds}");

            nodes = new List<DmxNode>();
            udp = null;

            try {
                // Binds the Art-Net port on all addresses; replies arrive through the callback,
                // possibly while this method sleeps, so the nodes list is locked there and at the
                // end.
                udp = new SOLNOTECUdp(SOLNOTECUdp.any, artNetPort) { onException = onException, traceRx = false };
                udp.onDataBytes = (from, data) => {
                    DmxNode node;

                    if (data == null || Encoding.ASCII.GetString(data, 0, 8) != "Art-Net\0") {
                        return;
                    }

                    node = DmxNode.read(from, data);

                    if (node != null) {
                        onConsole?.Invoke("/Find:" + node.ToString());

                        lock (nodes) {
                            nodes.RemoveAll(b => b.Address == node.Address);
                            nodes.Add(node);
                        }
                    }
                };
                udp.Start();

                if (udp.IsRunning == false) {
                    onError?.Invoke($"Unable to start.  Is other Art-Net traffic listening on port {artNetPort}.");
                    return nodes;
                }

                List<IPEndPoint> targets = SOLNOTECUdp.broadcastTargets(artNetPort, onConsole, onException);

                // Polls go out twice, each followed by a wait of seconds*500 ms; seconds below 1
                // count as 1, so Find(2) waits about two seconds in all.
                for (int pass = 0; pass < 2; pass++) {
                    foreach (var target in targets) {
                        udp.Send(pollPayload, target);
                    }

                    Thread.Sleep(Math.Max(1, seconds) * 500);
                }
            } catch (Exception ex) {
                onException?.Invoke("SOLNOTECDmx Find", ex);
            }
            finally {
                if (udp != null) {
                    udp.onDataBytes = null;
                    udp.Stop();
                    udp.Dispose();
                }
            }

            lock (nodes) {
                onConsole?.Invoke($"SOLNOTECDmx Find result {nodes.Count} are {string.Join(", ", nodes)}");
                return nodes.ToList();
            }
        }

        /// <summary>
        /// Ignores lights without a slot range; otherwise writes the light's levels and sends at
        /// once, which also starts the keep-alive timer.
        /// </summary>
        internal void StageLight(DmxLight light) {
            onConsole?.Invoke($"SOLNOTECDmx StageLight light {light}");

            if (light.isPlaced == false) {
                return;
            }

            lock (sync) {
                writeLight(light);
            }

            SendPacket();
        }

        public void setSlot(int slot, int value) {
            onConsole?.Invoke($"SOLNOTECDmx setSlot slot {slot} value {value}");

            // Slots are 1-based and out-of-range slots are ignored; the value is clamped, so 300
            // stores 255 and -5 stores 0.
            if (slot < 1 || slot > slots) {
                return;
            }

            lock (sync) {
                levels[slot - 1] = (byte)Math.Max(0, Math.Min(0xff, value));
            }

            SendPacket();
        }

        public byte[] Slots() {
            onConsole?.Invoke("SOLNOTECDmx Slots");

            lock (sync) {
                return (byte[]) levels.Clone();
            }
        }

        private void writeLight(DmxLight light) {
            byte[] data;

            if (light.isPlaced == false) {
                return;
            }

            data = light.data();

            Array.Copy(data, 0, levels, light.Start - 1, data.Length);
        }

        private void clearLight(DmxLight light) {
            if (light.isPlaced == false) {
                return;
            }

            Array.Clear(levels, light.Start - 1, light.Channels);
        }

        /// <summary>
        /// Sends the current buffer, then marks that a packet was sent and starts the repeating
        /// keep-alive timer once, only if a sender exists and the interval is positive.
        /// </summary>
        private void SendPacket() {
            onConsole?.Invoke($"SOLNOTECDmx SendPacket universe {Universe} endpoint {endpoint}");

            try {
                sendNow();

                lock (sync) {
                    sent = true;

                    if (keepAliveTimer == null && keepAliveSeconds > 0.0 && sender != null) {
                        keepAliveTimer = new SOLNOTECTimer(SendKeepAlive, keepAliveSeconds, true) { onException = onException };
                    }
                }
            }
            catch (Exception ex) {
                onException?.Invoke("SOLNOTECDmx SendPacket", ex);
            }
        }

        private void SendKeepAlive() {
            try {
                sendNow();
            } catch (Exception ex) {
                onException?.Invoke("SOLNOTECDmx SendKeepAlive", ex);
            }
        }

        private void sendNow() {
            SOLNOTECUdp udp;
            IPEndPoint target;
            byte[] packet;

            // Reading sender and endpoint and building the packet under the lock keeps levels and
            // sequence consistent; the send happens outside. LastPacket and sequence advance even
            // when there is no sender.
            lock (sync) {
                udp = sender;
                target = endpoint;
                packet = buildPacket();
                setLastPacket(packet);
            }

            if (udp == null || target == null) {
                return;
            }

            udp.Send(packet, target);
        }

        /// <summary>
        /// Builds a 638-byte packet: three nested layers, each opening with a flags-and-length
        /// field at offsets 16, 38 and 115, then the source name at 44, priority at 108, sequence
        /// at 111, universe high and low bytes at 113-114 and the 512 levels from 126.
        /// </summary>
        private byte[] buildPacket() {
            byte[] packet = new byte[126 + slots];

            packet[1] = 0x10;
            Array.Copy(acnPacketIdentifier, 0, packet, 4, acnPacketIdentifier.Length);
            setFlagsLength(packet, 16, packet.Length - 16);

            packet[21] = 4;
            Array.Copy(cid, 0, packet, 22, cid.Length);
            setFlagsLength(packet, 38, packet.Length - 38);

            packet[43] = 2;
            byte[] name = Encoding.UTF8.GetBytes(SourceName ?? string.Empty);
            // At most 63 name bytes are copied, so the 64-byte name field keeps a trailing zero;
            // longer names are cut.
            Array.Copy(name, 0, packet, 44, Math.Min(name.Length, 63));
            packet[108] = (byte)Math.Max(0, Math.Min(200, Priority));
            packet[111] = sequence++;
            packet[113] = (byte)(Universe >> 8);
            packet[114] = (byte)Universe;

            setFlagsLength(packet, 115, packet.Length - 115);

            packet[117] = 0x02;
            packet[118] = 0xa1;
            packet[122] = 0x01;
            packet[123] = 0x02;
            packet[124] = 1;

            Array.Copy(levels, 0, packet, 126, slots);

            return packet;
        }

        /// <summary>
        /// Writes a 12-bit length with 0x7 in the top four bits: for offset 16 the length is
        /// 638-16=622, 0x26E, written as 0x72 0x6E.
        /// </summary>
        private static void setFlagsLength(byte[] packet, int offset, int len) { 
            packet[offset + 0] = (byte)(0x70 | ((len >> 8) & 0x0f));
            packet[offset + 1] = (byte)len;
        }
    }
}
