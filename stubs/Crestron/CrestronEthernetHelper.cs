// A stand-in for Crestron's SDK (Crestron.SimplSharp): this machine's Ethernet parameters.
using System.Linq;
using System.Net.NetworkInformation;

namespace Crestron.SimplSharp
{
    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET
        {
            GET_MAC_ADDRESS,
        }

        /// <summary>The MAC address of this machine's first interface that has one (loopback's where none other has), as aa:bb:cc:dd:ee:ff.</summary>
        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short adapter)
        {
            var bytes = NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                .Where(b => b.Length == 6)
                .OrderBy(b => b.All(x => x == 0))
                .FirstOrDefault();

            return bytes == null ? string.Empty : string.Join(":", bytes.Select(b => b.ToString("x2")));
        }
    }
}
