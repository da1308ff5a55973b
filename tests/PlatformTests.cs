/*
 * Drives the Platform the way the host does, sending Modify requests through its configuration
 * controller and through the pairing controller of each paired light. Helpers build the DMX step
 * (address, port, universe, light count) and the pairing step (start channel, fixture), and each
 * returns the error map, where null means the values were accepted. NodeListener objects act as
 * Art-Net nodes on loopback addresses, so discovery and the sACN levels a light sends can be
 * checked. Each test creates and disposes its own Platform.
 */
using System.Collections.Generic;
using System.Linq;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Enttec.Platform;
using SOLNOTEC.SDK.Platform;
using Xunit;

namespace SOLNOTEC.Tests
{
    /// <summary>The host's side, driven as the example drives it.</summary>
    public class PlatformTests
    {
        private static Platform create()
        {
            return new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());
        }

        private static ConfigurationItemErrors apply(DataDrivenConfigurationController controller, string step, params (string id, object value)[] values)
        {
            // Each value becomes a DriverEntityValue: a long gives a numeric value and anything
            // else is cast to string, so numbers must be passed as long, not int.
            return controller.Apply(DataDrivenConfigurationController.ApplyConfigurationAction.Modify, step, values.ToDictionary(
                v => v.id, v => (DriverEntityValue?)(v.value is long ? new DriverEntityValue((long)v.value) : new DriverEntityValue((string)v.value))));
        }

        private static ConfigurationItemErrors configure(Platform platform, string address, long port, long universe, long lights)
        {
            // All four DMX items are sent in one Modify, so their errors come back together.
            return apply(platform.ConfigurationController, Header.dmxStep, (Header.addressItem, address), (Header.portItem, port), (Header.universeItem, universe), (Header.lightsItem, lights));
        }

        private static ConfigurationItemErrors pair(Platform platform, int number, long start, string fixture)
        {
            // Paired devices are keyed "DmxLight-" plus their 1-based number.
            var paired = platform.PairedDevices["DmxLight-" + number];

            return apply(paired.UxPairing.ConfigurationController, CPLLCSDKPairedLight.pairingStep, (Header.startItem, start), (Header.fixtureItem, fixture));
        }

        [Fact]
        public void ConfiguringPairsEachLightAndFewerRetireTheRest()
        {
            using (var platform = create())
            {
                // The definition also has an "LM" item that configure never sets.
                Assert.Equal(new[] { "Address", "Port", "LM", "Universe", "Lights" }, platform.ConfigurationController.Args.Definition.Items.Select(i => i.Id));

                Assert.Null(configure(platform, "127.0.0.1", 15568, 1, 3));
                Assert.Equal(new[] { "DmxLight-1", "DmxLight-2", "DmxLight-3" }, platform.PairedDevices.Keys);
                Assert.Equal(DeviceUxCategory.Light, platform.PairedDevices["DmxLight-1"].UxCategory);

                // Reducing the count to two keeps all three entries; only the third is marked
                // unavailable.
                Assert.Null(configure(platform, "127.0.0.1", 15568, 1, 2));
                Assert.Equal(3, platform.PairedDevices.Count);
                Assert.Equal(new[] { true, true, false }, platform.PairedDevices.Values.Select(p => p.Light.isAvailable));
            }
        }

        [Fact]
        public void AnEmptyAddressFindsTheNodeAndCommandsReachIt()
        {
            using (var node = new NodeListener("127.0.0.2", 5570))
            using (var platform = create())
            {
                Assert.Null(configure(platform, string.Empty, 5570, 9, 2));
                Assert.Null(pair(platform, 2, 10, "RGBW"));

                var light = (DmxLight)platform.PairedDevices["DmxLight-2"].Light;
                Assert.Equal((10, DmxFixture.RGBW), (light.Start, light.Fixture));

                light.setOn();
                // An RGBW fixture at start 10 uses channels 10-13, so the first nine levels are
                // zero and setOn is expected to set only the white channel to 255, leaving red,
                // green and blue at 0.
                Assert.True(node.Receives(9, new byte[9].Concat(new byte[] { 0, 0, 0, 255 }).ToArray()));
            }
        }

        [Fact]
        public void NoNodeOrSeveralIsAnErrorOnTheAddress()
        {
            using (var platform = create())
            {
                Assert.Equal(Header.noNodeFound, configure(platform, string.Empty, 5568, 1, 1)[Header.addressItem]);

                // Two listeners answer, one of them on a different port, and the error reports
                // that two nodes were found instead of picking one.
                using (new NodeListener("127.0.0.2"))
                using (new NodeListener("127.0.0.4", 5569))
                    Assert.StartsWith("2 Art-Net nodes were found", configure(platform, string.Empty, 5568, 1, 1)[Header.addressItem]);

                // Neither failed discovery pairs any light.
                Assert.Empty(platform.PairedDevices);
            }
        }

        [Fact]
        public void ValuesAreCheckedBeforeTheLink()
        {
            using (var platform = create())
            {
                // An octet above 255 is rejected before any link is attempted.
                Assert.Equal("Invalid IP address", configure(platform, "300.1.1.1", 5568, 1, 1)[Header.addressItem]);

                var errors = configure(platform, "127.0.0.1", 5568, 0, 171);
                // Universe 0 and 171 lights are both reported from one request, in item order.
                Assert.Equal(new[] { "Universe must be in range 1-63999", "Lights must be in range 1-170" }, errors.Values);

                // An empty string for a numeric item gives a "required" error.
                Assert.Equal("Lights is required", apply(platform.ConfigurationController, Header.dmxStep, (Header.lightsItem, string.Empty))[Header.lightsItem]);
                Assert.Empty(platform.PairedDevices);
            }
        }

        [Fact]
        public void PairingErrorsShowOnItsAddressItem()
        {
            using (var platform = create())
            {
                configure(platform, "127.0.0.1", 15568, 1, 2);
                Assert.Null(pair(platform, 1, 1, "RGB"));

                // Light 1 as RGB at 1 occupies 1-3, so starting light 2 at 3 overlaps. RGBW at 510
                // would need 510-513, past 512, and 600 is outside 1-512. DIM is not a known
                // fixture. All of these errors land on the start item.
                Assert.Equal("Channel 3 conflicts with Dmx Light #1 occupying 1-3", pair(platform, 2, 3, "RGB")[Header.startItem]);
                Assert.Equal("Fixture RGBW at channel 510 exceeds 512", pair(platform, 2, 510, "RGBW")[Header.startItem]);
                Assert.Equal("DMX address must be in range 1-512", pair(platform, 2, 600, "RGB")[Header.startItem]);
                Assert.Equal("Valid fixtures are RGB, RGBW", pair(platform, 2, 10, "DIM")[Header.startItem]);
                // After only rejected attempts, light 2 has no placement.
                Assert.False(((DmxLight)platform.PairedDevices["DmxLight-2"].Light).isPlaced);
            }
        }
    }
}
