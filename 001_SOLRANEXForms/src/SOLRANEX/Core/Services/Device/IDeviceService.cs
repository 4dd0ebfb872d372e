namespace SOLRANEX.Core.Services.Device
{
    /// <summary>
    /// Facts about the device.
    /// </summary>
    public interface IDeviceService : IService
    {
        Display Display { get; }
    }
}
