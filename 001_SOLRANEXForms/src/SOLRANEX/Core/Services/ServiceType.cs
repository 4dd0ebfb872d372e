namespace SOLRANEX.Core.Services
{
    /// <summary>
    /// Whether a service is portable or platform specific.
    /// </summary>
    public enum ServiceType
    {
        Portable,
        Platform
    }
}
