using System;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Device;

namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// The device's screen from the display metrics, in Forms units.
    /// </summary>
    public class DeviceService : AService, IDeviceService
    {
        public override Type IService => typeof(IDeviceService);

        public Display Display
        {
            get
            {
                var metrics = Android.App.Application.Context.Resources.DisplayMetrics;
                return new Display(metrics.HeightPixels / metrics.Density);
            }
        }
    }
}
