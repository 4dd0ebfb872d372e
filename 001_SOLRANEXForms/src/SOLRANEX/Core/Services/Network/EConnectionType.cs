namespace SOLRANEX.Core.Services.Network
{
    /// <summary>
    /// A kind of network connection.
    /// </summary>
    public enum EConnectionType
    {
        None,
        Cellular,
        WiFi,
        Other
    }
}
