using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Analytics;
using Xamarin.Forms.Platform.Android;

namespace SOLRANEX.Forms.Android
{
    /// <summary>
    /// The app's activity base: every registered IAnalyticsService gets this activity on resume
    /// and on pause.
    /// </summary>
    public class SOLRANEXAppCompactActivity : FormsAppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            foreach (var service in Resolver.ResolveAll<IAnalyticsService>())
            {
                service.ResumeSession(this);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            foreach (var service in Resolver.ResolveAll<IAnalyticsService>())
            {
                service.PauseSession(this);
            }
        }
    }
}
