/*
 * Drives SOLNOTECDmx end to end: linking makes numbered lights and marks the surplus unavailable,
 * fixture addresses are checked against the 512 channels and each other, and light changes reach a
 * NodeListener on a loopback address as levels of a universe. Raw slots, fixture lookup and
 * ArtPollReply parsing are checked directly, without a network. Find is checked against two
 * listeners that answer. Port 15568 is used where no node needs to hear the sending.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class DmxTests
    {
        [Fact]
        public void LinkMakesTheLightsAndRetiresTheRest()
        {
            var added = new List<int>();
            var updated = new List<SOLNOTECBaseDevice>();
            var errors = new List<string>();
            int invalid = 0;

            // Each callback only records what it was given, so the asserts below can count adds,
            // updates, errors and rejected addresses separately.
            using (var dmx = new SOLNOTECDmx { onAdd = d => added.Add(((DmxLight)d).Number), onUpdate = updated.Add, onError = errors.Add, onInvalidIP = () => invalid++ })
            {
                dmx.Link("127.0.0.1", 15568, 1, 3);
                Assert.Equal(new[] { 1, 2, 3 }, added);
                Assert.True(dmx.isLinked);

                // Shrinking the count to 2 removes nothing and adds nothing: light 3 is reported
                // once through onUpdate, now unavailable.
                dmx.Link("127.0.0.1", 15568, 1, 2);
                Assert.Equal("DmxLight-3", Assert.Single(updated).ID);
                Assert.False(dmx.Lights[2].isAvailable);

                updated.Clear();
                // Growing back to 3 revives light 3 through a single update rather than a fourth
                // add, so added still holds three numbers.
                dmx.Link("127.0.0.1", 15568, 1, 3);
                Assert.True(Assert.Single(updated).isAvailable);
                Assert.Equal(3, added.Count);

                // A host name is not taken as an address and only raises onInvalidIP; 64000 is one
                // past 63999 and 171 one past 170, each giving one error message in call order.
                dmx.Link("node.local", 15568, 1, 3);
                dmx.Link("127.0.0.1", 15568, 64000, 3);
                dmx.Link("127.0.0.1", 15568, 1, 171);
                Assert.Equal(1, invalid);
                Assert.Equal(new[] { "Universe must be in range 1-63999", "Count must be in range 1-170" }, errors);
            }
        }

        [Fact]
        public void LightChangesReachTheNodeAsSacnAndAreResent()
        {
            using (var node = new NodeListener("127.0.0.3"))
            using (var dmx = new SOLNOTECDmx())
            {
                dmx.Link("127.0.0.3", 5568, 7, 2);
                var rgb = dmx.Lights[0];
                var rgbw = dmx.Lights[1];
                // An empty string means the address was accepted: RGB at 1 takes channels 1-3 and
                // RGBW at 4 takes 4-7.
                Assert.Equal(string.Empty, rgb.setAddress(1, DmxFixture.RGB));
                Assert.Equal(string.Empty, rgbw.setAddress(4, DmxFixture.RGBW));

                rgb.setOn();
                // Full on drives all three RGB channels to 255, while the RGBW light's four
                // channels stay 0.
                Assert.True(node.Receives(7, 255, 255, 255, 0, 0, 0, 0));

                // Half intensity gives 255 × 0.5 = 127.5, sent as 128.
                rgb.I = 0.5;
                rgb.setI();
                Assert.True(node.Receives(7, 128, 128, 128));

                // Hue 120 at full saturation is pure green, kept at the intensity of 0.5, so 0,
                // 128, 0.
                rgb.H = 120;
                rgb.S = 1;
                rgb.setHSV();
                Assert.True(node.Receives(7, 0, 128, 0));

                // Toggling off zeroes the channels, and toggling back restores the green at 128
                // rather than full.
                rgb.setToggle();
                Assert.True(node.Receives(7, 0, 0, 0));
                rgb.setToggle();
                Assert.True(node.Receives(7, 0, 128, 0));

                // White is parted off the three colours of an RGBW fixture.
                rgbw.setOn();
                Assert.True(node.Receives(7, 0, 128, 0, 0, 0, 0, 255));
                rgbw.R = 255;
                rgbw.G = 255;
                rgbw.B = 128;
                // The lowest of the three, 128, goes to white, and is taken off each colour: 255 −
                // 128 = 127, 255 − 128 = 127, 128 − 128 = 0.
                rgbw.setRGB();
                Assert.True(node.Receives(7, 0, 128, 0, 127, 127, 0, 128));

                // Off zeroes only the RGBW light's four channels; the RGB light keeps its green.
                rgbw.setOff();
                Assert.True(node.Receives(7, 0, 128, 0, 0, 0, 0, 0));

                // Resent each second while linked.
                Assert.True(node.Receives(7, 0, 128, 0, 0, 0, 0, 0));
            }
        }

        [Fact]
        public void DisposeStopsTheSending()
        {
            using (var node = new NodeListener("127.0.0.3"))
            {
                // Not in a using block, so that it can be disposed while the listener still
                // listens.
                var dmx = new SOLNOTECDmx();
                dmx.Link("127.0.0.3", 5568, 1, 1);
                dmx.Lights[0].setAddress(1, DmxFixture.RGB);
                dmx.Lights[0].setOn();
                Assert.True(node.Receives(1, 255, 255, 255));

                dmx.Dispose();
                // 1500 ms is longer than the one-second resend, so a resend after Dispose would be
                // heard.
                Assert.False(node.ReceivesAny(1500));
            }
        }

        [Fact]
        public void AddressesAreCheckedAndMoveTheLight()
        {
            using (var dmx = new SOLNOTECDmx())
            {
                dmx.Link("127.0.0.1", 15568, 1, 2);
                var first = dmx.Lights[0];
                var second = dmx.Lights[1];

                // Channel 0 is below the range, RGBW at 510 would need 510-513, and a null fixture
                // lists the valid ones.
                Assert.Equal("Top channel must be in range 1-512", first.setAddress(0, DmxFixture.RGB));
                Assert.Equal("Fixture RGBW at channel 510 exceeds 512", first.setAddress(510, DmxFixture.RGBW));
                Assert.Equal("Valid fixtures are RGB, RGBW", first.setAddress(1, null));

                Assert.Equal(string.Empty, first.setAddress(1, DmxFixture.RGB));
                // RGBW at 3 would cover 3-6 and overlap the first light's 1-3.
                Assert.Equal("Channel 3 conflicts with Dmx Light #1 occupying 1-3", second.setAddress(3, DmxFixture.RGBW));

                first.setOn();
                // Moving the lit light to 509 clears its old channels 1-3, and it shows full as
                // 255 on its white channel 512, at index 511.
                Assert.Equal(string.Empty, first.setAddress(509, DmxFixture.RGBW));
                var slots = dmx.Slots();
                Assert.Equal(new byte[] { 0, 0, 0 }, slots.Take(3));
                Assert.Equal(new byte[] { 0, 0, 0, 255 }, slots.Skip(508));
                // Channels 3-6 are free after the move, so the same request that failed above now
                // succeeds.
                Assert.Equal(string.Empty, second.setAddress(3, DmxFixture.RGBW));
            }
        }

        [Fact]
        public void RawChannelsAreBoundedLevels()
        {
            using (var dmx = new SOLNOTECDmx())
            {
                // 300 is bounded to 255, −4 to 0, and 512 is the last channel, at index 511;
                // channels 0 and 513 are ignored, so the sum is 255 + 0 + 17 = 272.
                dmx.setSlot(1, 300);
                dmx.setSlot(2, -4);
                dmx.setSlot(512, 17);
                dmx.setSlot(0, 9);
                dmx.setSlot(513, 9);

                var slots = dmx.Slots();
                Assert.Equal(new byte[] { 255, 0 }, slots.Take(2));
                Assert.Equal(17, slots[511]);
                Assert.Equal(272, slots.Sum(b => b));
            }
        }

        [Fact]
        public void FixturesAreFoundByNameOrChannels()
        {
            // Names come in this order, a name is matched trimmed and regardless of case, a number
            // picks the fixture with that many channels, and 5 or null matches none.
            Assert.Equal(new[] { "RGB", "RGBW" }, DmxFixture.names());
            Assert.Same(DmxFixture.RGBW, DmxFixture.find(" rgbw "));
            Assert.Same(DmxFixture.RGB, DmxFixture.find("3"));
            Assert.Null(DmxFixture.find("5"));
            Assert.Null(DmxFixture.find(null));
        }

        [Fact]
        public void NodesAreReadFromArtPollRepliesOnly()
        {
            var from = new IPEndPoint(IPAddress.Parse("127.0.0.9"), 6454);
            // An ArtPollReply built by hand: OpCode 0x2100 low byte first at 8-9, short name at
            // 26, long name at 44, port count at 173, MAC from 201.
            var reply = new byte[239];
            Encoding.ASCII.GetBytes("Art-Net\0").CopyTo(reply, 0);
            reply[9] = 0x21;
            // The short name ends at its first zero, so the junk after it is dropped.
            Encoding.ASCII.GetBytes("Short\0junk").CopyTo(reply, 26);
            Encoding.ASCII.GetBytes("Long name").CopyTo(reply, 44);
            reply[173] = 4;
            // The MAC is read as six bytes in upper-case hex: 02:00:7F:00:00:09.
            new byte[] { 0x02, 0, 0x7f, 0, 0, 9 }.CopyTo(reply, 201);

            var node = DmxNode.read(from, reply);
            Assert.Equal(("127.0.0.9", "Short", "Long name", 4, "02:00:7F:00:00:09"), (node.Address, node.Name, node.LongName, node.Ports, node.MAC));
            Assert.Equal("127.0.0.9 (Short)", node.ToString());

            // At 120 bytes the names are still read, but the port count and MAC lie past the end,
            // giving 0 and an empty string.
            var shorter = DmxNode.read(from, reply.Take(120).ToArray());
            Assert.Equal(("Short", 0, string.Empty), (shorter.Name, shorter.Ports, shorter.MAC));

            // Cut to 43 bytes, the packet ends before the long name at 44 and gives null.
            Assert.Null(DmxNode.read(from, reply.Take(43).ToArray()));
            // OpCode 0x2000 is an ArtPoll, not a reply, and a changed eighth header byte no longer
            // reads "Art-Net\0"; each gives null.
            reply[9] = 0x20;
            Assert.Null(DmxNode.read(from, reply));
            reply[9] = 0x21;
            reply[7] = (byte)'!';
            Assert.Null(DmxNode.read(from, reply));
        }

        [Fact]
        public void FindReturnsTheNodesThatAnswer()
        {
            using (new NodeListener("127.0.0.2"))
            using (new NodeListener("127.0.0.4", 5569))
            using (var dmx = new SOLNOTECDmx())
            {
                // Ordered by address so that the comparison holds whichever listener answers
                // first.
                var nodes = dmx.Find(1).OrderBy(n => n.Address).ToList();

                Assert.Equal(new[] { "127.0.0.2 (Node2)", "127.0.0.4 (Node4)" }, nodes.Select(n => n.ToString()));
            }
        }
    }
}
