/*
 * Base for a platform driver. A subclass supplies its CPLLCIO and controller through PlatformIO
 * and ConfigurationController. ApplyConfigurationItems records the step, clears the shared errors
 * dictionary, lets CPLLCIO.store fill it, and returns a copy or null. onError, onException and
 * invalidOption write into that same dictionary, so anything they add before the next clear is
 * lost. A debug switch started in the constructor decides whether console text reaches the debug
 * log.
 */
using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Enttec.Platform;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// A platform driver in its host: its configuration, its debug switch and
    /// the devices it pairs.
    /// </summary>
    public abstract class CPLLCSDKPlatform : ICPLLCOwner, IDisposable
    {
        public Action<string> onConsole;

        #region "Declarations"

        private DriverImplementationResources resources;
        private string moduleName;
        /// <summary>
        /// Holds the step of the last apply. onError and onException file their message under it,
        /// so before any apply they use the empty key.
        /// </summary>
        private string step = string.Empty;

        private SOLNOTECDebugSwitch debugSwitch;

        private CPLLCIO io;
        private DataDrivenConfigurationController controller;
        private ConfigurationItemErrors errors = new ConfigurationItemErrors();
        /// <summary>
        /// Keyed by device ID; establishPairedDevice overwrites an entry with the same ID instead
        /// of adding a second one.
        /// </summary>
        private Dictionary<string, CPLLCSDKPairedLight> paired = new Dictionary<string, CPLLCSDKPairedLight>();
        #endregion

        #region "Constructors"

        protected CPLLCSDKPlatform(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECBaseDevice device, string moduleName, string sku)
        {
            this.resources = resources;
            this.moduleName = moduleName;

            // Each change of the switch calls handleDebug, which points onConsole at the debug log
            // or clears it.
            debugSwitch = new SOLNOTECDebugSwitch(GetType().Assembly, moduleName, false) { onChanged = on => handleDebug() };
            debugSwitch.Start();
        }
        #endregion

        #region "Properties"

        /// <summary>What the host applies the configuration through.</summary>
        public DataDrivenConfigurationController ConfigurationController { get { return controller; } protected set { controller = value; } }

        /// <summary>The paired devices the host reads, by device ID.</summary>
        public Dictionary<string, CPLLCSDKPairedLight> PairedDevices { get { return paired; } }

        protected CPLLCIO PlatformIO { get { return io; } set { io = value; } }
        protected ConfigurationItemErrors knownErrors { get { return errors; } }
        protected bool isDebug { get { return debugSwitch.isOn; } }
        protected ICPLLCOwner platformOwner { get { return this; } }
        protected DriverImplementationResources platformResources { get { return resources; } }
        #endregion

        #region "Methods"

        public virtual void Dispose()
        {
            onConsole?.Invoke("CPLLCSDKPlatform/Dispose() - " + moduleName);

            // Stops the debug switch started in the constructor.
            debugSwitch.Dispose();
        }

        /// <summary>Sends the console to the debug log while debugging, and nowhere otherwise.</summary>
        protected virtual void handleDebug()
        {
            // Replaces any onConsole a caller assigned. With debugging off it becomes null, and
            // every onConsole?.Invoke in this class is then skipped.
            onConsole = isDebug ? toConsole : (Action<string>)null;
        }

        protected void toConsole(string message)
        {
            debugSwitch.Log(message);
        }

        protected void onException(string message, Exception exception)
        {
            onConsole?.Invoke(message + " - " + exception);

            // The host gets only the message, one per step, so a later error in the same step
            // replaces an earlier one; the full exception goes only to the console.
            errors[step] = exception.Message;
        }

        protected void onError(string message)
        {
            onConsole?.Invoke("CPLLCSDKPlatform/onError() - " + message);

            errors[step] = message;
        }

        protected void invalidIPAddress()
        {
            invalidOption(Header.addressItem, "Invalid IP address");
        }

        protected void invalidOption(string id, string message)
        {
            onConsole?.Invoke("CPLLCSDKPlatform/invalidOption() - " + id + "; " + message);

            // Keyed by item id, so the message belongs to that item rather than to the step key
            // used above.
            errors[id] = message;
        }

        /// <summary>Stores the step's values, checking them.</summary>
        protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // A null step becomes empty so it can key the entries that onError and onException
            // add.
            step = stepId ?? string.Empty;

            // Clearing first keeps errors from an earlier apply out of this one.
            errors.Clear();

            PlatformIO.store(stepId, values, errors);

            return handleApplyConfigurationItemsReturn();
        }

        /// <summary>The errors for the host, or null where there are none.</summary>
        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
        {
            if (errors.Count == 0)
                return null;

            // Returns a copy so that the next apply's Clear does not empty a result the host still
            // holds.
            var copy = new ConfigurationItemErrors();

            foreach (var error in errors)
                copy[error.Key] = error.Value;

            return copy;
        }

        protected bool filterPairedDevice(SOLNOTECBaseDevice device)
        {
            // Checks by ID only, so two devices with the same ID count as one.
            return paired.ContainsKey(device.ID);
        }

        protected void establishPairedDevice(CPLLCSDKPairedLight pairedLight, SOLNOTECBaseDevice device, DeviceUxCategory category)
        {
            onConsole?.Invoke("CPLLCSDKPlatform/establishPairedDevice() - " + device.ID + "; " + category);

            paired[device.ID] = pairedLight;
        }

        protected void onUpdate(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke("CPLLCSDKPlatform/onUpdate() - " + device);
        }

        protected void onEnd()
        {
            onConsole?.Invoke("CPLLCSDKPlatform/onEnd()");
        }
        #endregion
    }
}
