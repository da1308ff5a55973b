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
        static private SOLNOTECBaseDevice platformDevice = new SOLNOTECBaseDevice { Name = Header.block0001, URL = Header.block0002 };

        private SOLNOTECDmx dmx = new SOLNOTECDmx();
        private string    lastLink;

        public Platform(DriverControllerCreationArgs args, DriverImplementationResources resources) : base(args, resources, platformDevice, Header.block0003, Header.block0004)
        {
            try
            {
                establishIO();
                establishDmx();
            }
            catch (Exception exception)
            {
                onException(Header.block0005, exception);
            }
        }

        public override void Dispose()
        {
            onConsole?.Invoke(Header.block0006);
            dmx.Dispose();
            base.Dispose();
        }

        protected override void handleDebug()
        {
            onConsole?.Invoke(Header.block0007);

            base.handleDebug();

            dmx.setConsole(onConsole);
        }

        private void establishIO()
        {
            onConsole?.Invoke(Header.block0008);

            PlatformIO = new CPLLCIO(platformOwner, platformResources);

            if (isDebug)
                PlatformIO.onConsole = toConsole;

            PlatformIO.onException = onException;

            PlatformIO.establishIP(string.Empty, 5568);

            PlatformIO.addStep(Header.block0009);
            PlatformIO.addLM(platformDevice.URL);
            PlatformIO.addNumber(Header.block0010, Header.block0011, Header.block0012, 1, 1, 63999, true, false);
            PlatformIO.addNumber(Header.block0013, Header.block0014, Header.block0015, 1, 1, 170, true, false);

            CPLLCIO.fillIn(PlatformIO.Args.Definition.Items);

            ConfigurationController = new DelegateDataDrivenConfigurationController(PlatformIO.Args, ApplyConfigurationItems);
            PlatformIO.ConfigurationController = ConfigurationController;
        }

        private void establishDmx()
        {
            onConsole?.Invoke(Header.block0016);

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
            onConsole?.Invoke(string.Format(Header.block0017, Header.block0003, action, stepId));

            try
            {
                if (stepId == Header.block0018)
                    return null;

                base.ApplyConfigurationItems(action, stepId, values);

                if (action == DataDrivenConfigurationController.ApplyConfigurationAction.Refresh ||
                    action == DataDrivenConfigurationController.ApplyConfigurationAction.Modify && stepId == Header.block0009)
                {
                    if (knownErrors.Count == 0)
                        updateChain();
                }
            }
            catch (Exception exception)
                { onException(Header.block0019, exception); }

            return handleApplyConfigurationItemsReturn();
        }

        private void updateChain()
        {
            onConsole?.Invoke(Header.block0020);

            List<DmxNode> li;

            var host  = PlatformIO.getString(Header.block0021).Trim();
            var port  = (int)PlatformIO.getLong(Header.block0022);
            var basic = (int)PlatformIO.getLong(Header.block0010);
            var extnd = (int)PlatformIO.getLong(Header.block0013);

            var link = string.Format(Header.block0041, host, port, basic, extnd);

            if (link == lastLink)
                return;

            if (host == Header.block0042)
            {
                li = dmx.Find(2);
                onConsole?.Invoke(string.Format(Header.block0023, Header.block0003, li.Count, string.Join(Header.block0024, li)));

                if (li.Count == 0)
                {
                    invalidOption(Header.block0021, Header.block0025);

                    return;
                }

                if (li.Count > 1)
                {
                    invalidOption(Header.block0021, string.Format(Header.block0027, li.Count, string.Join(Header.block0024, li)));

                    return;
                }

                host = li[0].Address;
            }

            lastLink = link;

            dmx.Link(host, port, basic, extnd);
        }

        private void addDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke(Header.block0028 + device.ID + Header.block0029 + device.Name);

            try
            {
                if (filterPairedDevice(device))
                    return;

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
                { onException(Header.block0030, exception); }
        }

        private void establishPairing(CPLLCSDKPairedLight paired)
        {
            onConsole?.Invoke(Header.block0031 + paired.Light.ID);

            var address = (paired.Light.Number - 1) * DmxFixture.RGBW.Channels + 1;

            if (address + DmxFixture.RGBW.Channels - 1 > 512)
                address = 1;

            paired.UxPairing.addNumber(Header.block0032, Header.block0033, Header.block0034, address, 1, 512, true, false);
            paired.UxPairing.addList(Header.block0035, Header.block0036, Header.block0037, DmxFixture.RGB.Name, DmxFixture.names(), true);
        }

        private void applyPairing(CPLLCSDKPairedLight paired)
        {
            onConsole?.Invoke(Header.block0038 + paired.Light.ID);

            try
            {
                var lighting = paired.Light as DmxLight;

                if (lighting == null)
                    return;

                var basic = (int      )paired.UxPairing.getLong(Header.block0032    );
                var extnd = DmxFixture.find(paired.UxPairing.getString(Header.block0035));

                var error = lighting.setAddress(basic, extnd);

                onConsole?.Invoke(string.Format(Header.block0039, Header.block0003, lighting.ID, basic, extnd, error));

                if (error != string.Empty)
                    paired.eDict[Header.block0032] = error;
            }
            catch (Exception exception)
                { onException(Header.block0040, exception); }
        }
    }
}
