// A stand-in for Crestron's SDK (Crestron.DeviceDrivers.SDK): what the host hands a driver at creation.
namespace Crestron.DeviceDrivers.SDK
{
    public class DriverControllerCreationArgs
    {
    }

    public class DriverImplementationResources
    {
    }

    /// <summary>The host's categories of paired devices.</summary>
    public enum DeviceUxCategory
    {
        Light,
    }
}
