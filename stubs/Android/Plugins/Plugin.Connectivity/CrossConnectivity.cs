// Stand-in for Xam.Plugin.Connectivity (not served on NuGet here): IsConnected and ConnectionTypes from the machine's
// network interfaces.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        /// <summary>
        /// True when a network interface other than loopback is up.
        /// </summary>
        public bool IsConnected
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// The kinds of the network interfaces that are up, loopback left out.
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(i => i.NetworkInterfaceType switch
                    {
                        NetworkInterfaceType.Wireless80211 => ConnectionType.WiFi,
                        NetworkInterfaceType.Ethernet or NetworkInterfaceType.Ethernet3Megabit or NetworkInterfaceType.FastEthernetT
                            or NetworkInterfaceType.FastEthernetFx or NetworkInterfaceType.GigabitEthernet => ConnectionType.Desktop,
                        _ => ConnectionType.Other
                    })
                    .Distinct()
                    .ToList();
            }
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// A kind of connection.
    /// </summary>
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Other
    }
}
