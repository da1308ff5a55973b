// A stand-in for Crestron's SDK (Crestron.DeviceDrivers.SDK.EntityModel): the configuration steps a driver shows its host.
using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    /// <summary>One item the host shows, in a step.</summary>
    public class ConfigurationItem
    {
        public string Id { get; set; }
        public string StepId { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public DriverEntityValue? DefaultValue { get; set; }
        public DriverEntityValue? Value { get; set; }
        public long? Minimum { get; set; }
        public long? Maximum { get; set; }
        public string[] Options { get; set; }
        public bool IsRequired { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class DataDrivenConfigurationDefinition
    {
        public List<ConfigurationItem> Items { get; } = new List<ConfigurationItem>();
    }

    public class DataDrivenConfigurationArgs
    {
        public DataDrivenConfigurationDefinition Definition { get; } = new DataDrivenConfigurationDefinition();
    }

    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction
        {
            Refresh,
            Modify,
        }

        protected DataDrivenConfigurationController(DataDrivenConfigurationArgs args)
        {
            Args = args;
        }

        /// <summary>The definition whose items the host shows.</summary>
        public DataDrivenConfigurationArgs Args { get; }

        /// <summary>Called by the host when a step is applied; null where there are no errors.</summary>
        public abstract ConfigurationItemErrors Apply(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);
    }

    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        private readonly Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply;

        public DelegateDataDrivenConfigurationController(DataDrivenConfigurationArgs args, Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply) : base(args)
        {
            this.apply = apply;
        }

        public override ConfigurationItemErrors Apply(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            return apply(action, stepId, values);
        }
    }
}
