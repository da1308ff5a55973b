// A stand-in for Crestron's SDK (Crestron.DeviceDrivers.EntityModel): the errors a driver gives back for a step.
using System.Collections.Generic;

namespace Crestron.DeviceDrivers.EntityModel
{
    /// <summary>An error message by item id.</summary>
    public class ConfigurationItemErrors : Dictionary<string, string>
    {
    }
}
