/*
 * Connects a configuration UI to a DMX controller and turns the lights it reports into paired
 * devices. The constructor builds the settings step (address, port, universe, light count) and
 * wires the callbacks of the shared SOLNOTECDmx instance. Each refresh, or each change to the DMX
 * step, that leaves no errors calls updateChain. updateChain finds a node when no host is given,
 * then links the DMX instance. The instance reports devices through addDevice, which pairs each
 * DmxLight. establishPairing offers start-address and fixture fields, and applyPairing writes
 * those values back to the light.
 */
using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Platform;

namespace SOLNOTEC.SDK.Enttec.Platform
{
    public class Platform : CPLLCSDKPlatform
    {
        /// <summary>
        /// Static, so every Platform instance hands the same device object to the base class.
        /// </summary>
        static private SOLNOTECBaseDevice platformDevice = new SOLNOTECBaseDevice { Name = Header.deviceName, URL = Header.deviceURL };

        private SOLNOTECDmx dmx = new SOLNOTECDmx();
        /// <summary>
        /// Link string from the last successful Link call. It is null at first, so the first
        /// updateChain always goes ahead.
        /// </summary>
        private string    lastLink;

        /// <summary>
        /// Setup failures go to onException rather than being thrown, so the object is still built.
        /// </summary>
        public Platform(DriverControllerCreationArgs args, DriverImplementationResources resources) : base(args, resources, platformDevice, Header.moduleName, Header.sku)
        {
            try
            {
                establishIO();
                establishDmx();
            }
            catch (Exception exception)
            {
                onException(Header.catchConstructor, exception);
            }
        }

        /// <summary>
        /// The DMX instance is disposed before the base platform.
        /// </summary>
        public override void Dispose()
        {
            onConsole?.Invoke(Header.consoleDispose);
            dmx.Dispose();
            base.Dispose();
        }

        protected override void handleDebug()
        {
            onConsole?.Invoke(Header.consoleHandleDebug);

            base.handleDebug();

            // Runs after the base handler, so the DMX instance gets the console delegate as the
            // base has just set it.
            dmx.setConsole(onConsole);
        }

        private void establishIO()
        {
            onConsole?.Invoke(Header.consoleEstablishIO);

            PlatformIO = new CPLLCIO(platformOwner, platformResources);

            if (isDebug)
                PlatformIO.onConsole = toConsole;

            PlatformIO.onException = onException;

            // Starts with an empty address, which makes updateChain look for a node instead of
            // using a fixed host.
            PlatformIO.establishIP(string.Empty, SOLNOTECDmx.defaultPort);

            PlatformIO.addStep(Header.dmxStep);
            PlatformIO.addLM(platformDevice.URL);
            // Universe defaults to 1 and is limited to universeMin..universeMax. The light count
            // below defaults to 1 and is limited to 1..lightsMax.
            PlatformIO.addNumber(Header.universeItem, Header.universeLabel, Header.universeDescription, 1, SOLNOTECDmx.universeMin, SOLNOTECDmx.universeMax, true, false);
            PlatformIO.addNumber(Header.lightsItem, Header.lightsLabel, Header.lightsDescription, 1, 1, SOLNOTECDmx.lightsMax, true, false);

            CPLLCIO.fillIn(PlatformIO.Args.Definition.Items);

            // Applied settings come back through ApplyConfigurationItems.
            ConfigurationController = new DelegateDataDrivenConfigurationController(PlatformIO.Args, ApplyConfigurationItems);
            PlatformIO.ConfigurationController = ConfigurationController;
        }

        private void establishDmx()
        {
            onConsole?.Invoke(Header.consoleEstablishDmx);

            dmx.onException = onException;
            dmx.onError     = onError;
            dmx.onInvalidIP = invalidIPAddress;
            dmx.onAdd       = addDevice;
            dmx.onUpdate    = onUpdate;
            dmx.onEnd       = onEnd;

            dmx.setConsole(onConsole);
        }

        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke(string.Format(Header.consoleApplyConfigurationItems, Header.moduleName, action, stepId));

            try
            {
                // The license step returns at once, without base handling and without relinking.
                if (stepId == Header.licenseStep)
                    return null;

                base.ApplyConfigurationItems(action, stepId, values);

                // && binds tighter than ||, so a Refresh on any step relinks, but a Modify relinks
                // only on the DMX step.
                if (action == DataDrivenConfigurationController.ApplyConfigurationAction.Refresh ||
                    action == DataDrivenConfigurationController.ApplyConfigurationAction.Modify && stepId == Header.dmxStep)
                {
                    // Linking is skipped while the base handling has left any known error.
                    if (knownErrors.Count == 0)
                        updateChain();
                }
            }
            catch (Exception exception)
                { onException(Header.catchApplyConfigurationItems, exception); }

            return handleApplyConfigurationItemsReturn();
        }

        private void updateChain()
        {
            onConsole?.Invoke(Header.consoleUpdateChain);

            List<DmxNode> li;

            var host  = PlatformIO.getString(Header.addressItem).Trim();
            var port  = (int)PlatformIO.getLong(Header.portItem);
            var basic = (int)PlatformIO.getLong(Header.universeItem);
            var extnd = (int)PlatformIO.getLong(Header.lightsItem);

            // Built from the address as entered, so a found node's address never goes into it. A
            // later refresh with the same settings returns early instead of searching again.
            var link = string.Format(Header.linkFormat, host, port, basic, extnd);

            if (link == lastLink)
                return;

            // An empty address needs exactly one found node. Zero or several nodes mark the
            // address invalid and return before lastLink is set, so the next update tries again.
            if (host == string.Empty)
            {
                li = dmx.Find(2);
                onConsole?.Invoke(string.Format(Header.consoleUpdateChainFound, Header.moduleName, li.Count, string.Join(Header.listSeparator, li)));

                if (li.Count == 0)
                {
                    invalidOption(Header.addressItem, Header.noNodeFound);

                    return;
                }

                if (li.Count > 1)
                {
                    invalidOption(Header.addressItem, string.Format(Header.nodesFound, li.Count, string.Join(Header.listSeparator, li)));

                    return;
                }

                host = li[0].Address;
            }

            lastLink = link;

            dmx.Link(host, port, basic, extnd);
        }

        private void addDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke(Header.consoleAddDevice + device.ID + Header.consoleAddDeviceName + device.Name);

            try
            {
                if (filterPairedDevice(device))
                    return;

                // Devices that are not DmxLight are ignored.
                var light = device as DmxLight;

                if (light == null)
                    return;

                var paired = new CPLLCSDKPairedLight(this, light, isDebug, establishPairing)
                {
                    onApplied = applyPairing,
                };

                establishPairedDevice(paired, device, paired.UxCategory);
            }
            catch (Exception exception)
                { onException(Header.catchAddDevice, exception); }
        }

        private void establishPairing(CPLLCSDKPairedLight paired)
        {
            onConsole?.Invoke(Header.consoleEstablishPairing + paired.Light.ID);

            // Spaces lights one RGBW footprint apart. For example, if Channels were 4, light 3
            // would start at (3-1)*4+1 = 9.
            var address = (paired.Light.Number - 1) * DmxFixture.RGBW.Channels + 1;

            // A footprint that would run past the last slot falls back to start address 1.
            if (address + DmxFixture.RGBW.Channels - 1 > SOLNOTECDmx.slots)
                address = 1;

            paired.UxPairing.addNumber(Header.startItem, Header.startLabel, Header.startDescription, address, 1, SOLNOTECDmx.slots, true, false);
            paired.UxPairing.addList(Header.fixtureItem, Header.fixtureLabel, Header.fixtureDescription, DmxFixture.RGB.Name, DmxFixture.names(), true);
        }

        private void applyPairing(CPLLCSDKPairedLight paired)
        {
            onConsole?.Invoke(Header.consoleApplyPairing + paired.Light.ID);

            try
            {
                var lighting = paired.Light as DmxLight;

                if (lighting == null)
                    return;

                var basic = (int      )paired.UxPairing.getLong(Header.startItem    );
                // Maps the fixture name picked in the list back to a fixture value.
                var extnd = DmxFixture.find(paired.UxPairing.getString(Header.fixtureItem));

                var error = lighting.setAddress(basic, extnd);

                onConsole?.Invoke(string.Format(Header.consoleApplyPairingResult, Header.moduleName, lighting.ID, basic, extnd, error));

                // An empty string means success. Any other text is stored against the
                // start-address field as its error.
                if (error != string.Empty)
                    paired.eDict[Header.startItem] = error;
            }
            catch (Exception exception)
                { onException(Header.catchApplyPairing, exception); }
        }
    }
}
