using System.Collections.Generic;

namespace SOLRANEX.Core.Services.Network
{
    /// <summary>
    /// The device's network state.
    /// </summary>
    public interface INetworkService : IService
    {
        bool IsConnected { get; }

        IEnumerable<EConnectionType> ConnectionTypes { get; }
    }
}
