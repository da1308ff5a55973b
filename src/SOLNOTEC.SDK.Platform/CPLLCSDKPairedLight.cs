using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.SimplSharp;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// A light handed to the host as a paired device, with the pairing step
    /// the host shows for it.
    /// </summary>
    public class CPLLCSDKPairedLight
    {
        /// <summary>The step of the pairing's items.</summary>
        public const string pairingStep = "Pairing";

        /// <summary>Raised when the host applies the pairing, to act on its values.</summary>
        public Action<CPLLCSDKPairedLight> onApplied;

        #region "Declarations"

        private SOLNOTECLightDevice light;
        private CPLLCIO pairing;
        private ConfigurationItemErrors errors = new ConfigurationItemErrors();
        #endregion

        #region "Constructors"

        /// <param name="establish">Adds the pairing's items.</param>
        public CPLLCSDKPairedLight(ICPLLCOwner owner, SOLNOTECLightDevice light, bool debug, Action<CPLLCSDKPairedLight> establish)
        {
            this.light = light;

            pairing = new CPLLCIO(owner, null);

            if (debug)
                pairing.onConsole = CrestronConsole.PrintLine;

            pairing.addStep(pairingStep);

            establish(this);

            CPLLCIO.fillIn(pairing.Args.Definition.Items);

            pairing.ConfigurationController = new DelegateDataDrivenConfigurationController(pairing.Args, applyPairing);
        }
        #endregion

        #region "Properties"

        public SOLNOTECLightDevice Light { get { return light; } }

        public DeviceUxCategory UxCategory { get { return DeviceUxCategory.Light; } }

        public CPLLCIO UxPairing { get { return pairing; } }

        /// <summary>The pairing's errors, by item id.</summary>
        public ConfigurationItemErrors eDict { get { return errors; } }
        #endregion

        #region "Methods"

        private ConfigurationItemErrors applyPairing(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            errors.Clear();

            pairing.store(stepId, values, errors);

            if (errors.Count == 0)
                onApplied?.Invoke(this);

            return errors.Count == 0 ? null : errors;
        }
        #endregion
    }
}
