using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.SDK.Enttec.Platform;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// The configuration items a driver shows its host, in steps, and the
    /// values the host applies to them.
    /// </summary>
    public class CPLLCIO
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        #region "Declarations"

        private DataDrivenConfigurationArgs args = new DataDrivenConfigurationArgs();
        private DataDrivenConfigurationController controller;
        /// <summary>
        /// Null until the first addStep. add gives this to items that have no StepId.
        /// </summary>
        private string step;
        #endregion

        #region "Constructors"

        public CPLLCIO(ICPLLCOwner owner, DriverImplementationResources resources)
        {
        }
        #endregion

        #region "Properties"

        /// <summary>The definition whose items the host shows.</summary>
        public DataDrivenConfigurationArgs Args { get { return args; } private set { args = value; } }

        /// <summary>What the host applies the items' values through.</summary>
        public DataDrivenConfigurationController ConfigurationController { get { return controller; } set { controller = value; } }
        #endregion

        #region "Methods"

        /// <summary>
        /// Starts a step: the items added from now on belong to it, and so do
        /// those added before the first step.
        /// </summary>
        public void addStep(string id)
        {
            // Items already in an earlier step keep that step.
            onConsole?.Invoke("CPLLCIO/addStep() - " + id);

            step = id;

            foreach (var item in Args.Definition.Items.Where(i => i.StepId == null))
                item.StepId = id;
        }

        /// <summary>A read-only link, in a step of its own.</summary>
        public void addLM(string url)
        {
            // The item is read-only, so store never changes it.
            add(new ConfigurationItem { Id = Header.licenseStep, StepId = Header.licenseStep, Label = "License", Description = url, DefaultValue = new DriverEntityValue(url), IsReadOnly = true });
        }

        /// <summary>
        /// The node's address, where an empty one asks for discovery, and its port.
        /// </summary>
        public void establishIP(string address, int port)
        {
            add(new ConfigurationItem { Id = Header.addressItem, Label = "Address", Description = "The node's IP address; empty to find it", DefaultValue = new DriverEntityValue(address) });
            // The port is required and must be within 1-65535.
            addNumber(Header.portItem, "Port", "The node's sACN port", port, 1, 65535, true, false);
        }

        public void addNumber(string id, string label, string description, long value, long minimum, long maximum, bool required, bool readOnly)
        {
            // A Minimum is what makes store check the value as a number.
            add(new ConfigurationItem { Id = id, Label = label, Description = description, DefaultValue = new DriverEntityValue(value), Minimum = minimum, Maximum = maximum, IsRequired = required, IsReadOnly = readOnly });
        }

        public void addList(string id, string label, string description, string value, string[] options, bool required)
        {
            // There is no Minimum here, so store checks only that the value is present.
            add(new ConfigurationItem { Id = id, Label = label, Description = description, DefaultValue = new DriverEntityValue(value), Options = options, IsRequired = required });
        }

        /// <summary>Each item without a value takes its default.</summary>
        public static void fillIn(List<ConfigurationItem> items)
        {
            // Items that already hold a value keep it.
            foreach (var item in items.Where(i => i.Value == null))
                item.Value = item.DefaultValue;
        }

        public string getString(string id)
        {
            // A missing item or value gives an empty string.
            return find(id)?.Value?.Text ?? string.Empty;
        }

        public long getLong(string id)
        {
            // A missing item, a missing value or non-numeric text gives 0.
            return number(find(id)?.Value) ?? 0;
        }

        /// <summary>
        /// Stores the values the host applies to a step's items, where they
        /// are given and pass the items' checks; what fails is an error by item id.
        /// </summary>
        public void store(string stepId, IDictionary<string, DriverEntityValue?> values, ConfigurationItemErrors errors)
        {
            onConsole?.Invoke("CPLLCIO/store() - " + stepId);

            // Read-only items are skipped, so a value given for one is ignored.
            foreach (var item in Args.Definition.Items.Where(i => i.StepId == stepId && !i.IsReadOnly))
            {
                DriverEntityValue? value;

                // An item without a given value is checked with its current value.
                if (values == null || !values.TryGetValue(item.Id, out value))
                    value = item.Value;

                // Checks run in order: required, number, range. The first failure wins, and the
                // item keeps its old value.
                var given = number(value);

                // If Maximum is null, the comparison with it is false, so only Minimum applies.
                // Example: port 70000 gives "Port must be in range 1-65535".
                if (item.IsRequired && (value == null || value.Value.Text == string.Empty))
                    errors[item.Id] = item.Label + " is required";
                else if (item.Minimum.HasValue && given == null)
                    errors[item.Id] = item.Label + " must be a number";
                else if (item.Minimum.HasValue && (given < item.Minimum || given > item.Maximum))
                    errors[item.Id] = string.Format("{0} must be in range {1}-{2}", item.Label, item.Minimum, item.Maximum);
                else
                    item.Value = value;
            }
        }

        private void add(ConfigurationItem item)
        {
            onConsole?.Invoke("CPLLCIO/add() - " + item.Id);

            // An explicit StepId, as addLM sets, is kept.
            item.StepId = item.StepId ?? step;

            Args.Definition.Items.Add(item);
        }

        private ConfigurationItem find(string id)
        {
            // Ids are not checked for uniqueness; the first match wins.
            return Args.Definition.Items.FirstOrDefault(i => i.Id == id);
        }

        private static long? number(DriverEntityValue? value)
        {
            long n;

            // Number is preferred over Text. Text goes through long.TryParse, so "12" gives 12 and
            // "1.5" gives null.
            if (value?.Number != null)
                return value.Value.Number;

            return long.TryParse(value?.Text, out n) ? n : default(long?);
        }
        #endregion
    }
}
