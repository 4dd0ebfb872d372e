/*
 * Exposes the device's connectivity to the core services by reading the plugin's current state on
 * every access. It maps the plugin's connection types onto the core's EConnectionType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Network;

namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// The device's network state from the connectivity plugin.
    /// </summary>
    public class NetworkService : AService, INetworkService
    {
        public override Type IService => typeof(INetworkService);

        public bool IsConnected => CrossConnectivity.Current.IsConnected;

        public IEnumerable<EConnectionType> ConnectionTypes
        {
            get
            {
                // Select is deferred, so the plugin's list is read when the caller enumerates it.
                // Every plugin type other than WiFi and Cellular becomes Other, so the result can
                // hold Other more than once.
                return CrossConnectivity.Current.ConnectionTypes.Select(type => type switch
                {
                    ConnectionType.WiFi => EConnectionType.WiFi,
                    ConnectionType.Cellular => EConnectionType.Cellular,
                    _ => EConnectionType.Other
                });
            }
        }
    }
}
