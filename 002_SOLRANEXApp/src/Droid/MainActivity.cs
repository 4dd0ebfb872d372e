/*
 * Runs the Android side of the app as one landscape, full-screen activity that the system can also
 * start from a browsable view intent with a custom scheme. OnCreate assigns toolbar resources and
 * window flags, then fills the shared service resolver with configuration if it is not yet set. It
 * then initialises the base activity, image caching, analytics, popups, Forms and Essentials
 * before loading the shared App. Analytics setup reads a key that SetupIOC stores, so it depends
 * on the resolver being filled first. Lifecycle overrides switch background music off on pause and
 * toggle it on resume, and permission results go to both permission libraries.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Plugin.CurrentActivity;
using Flurry.Analytics;
using FFImageLoading.Forms.Droid;
using FFImageLoading.Forms;
using FFImageLoading;
using SOLRANEX.App.Shared;
using SOLRANEX.Core;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Forms.Android;
using Rg.Plugins.Popup;
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLRANEX.App.Droid
{
    [Activity(ScreenOrientation = ScreenOrientation.Landscape, Exported = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "mibingo")]
    public class MainActivity : SOLRANEXAppCompactActivity
    {
        private static readonly string TAG = "X:" + typeof(MainActivity).Name;

        protected override void OnCreate(Bundle bundle)
        {
            // Both layouts are assigned before base.OnCreate so the Forms activity uses them when
            // it builds its chrome.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.ToolBar;

            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.TabLayout;

            CrossCurrentActivity.Current.Init(this, bundle);

            // The status bar is hidden twice, through the fullscreen window flag and through the
            // decor view's visibility.
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            Window.DecorView.SystemUiVisibility = StatusBarVisibility.Hidden;

            // On API 21 and later, reflection sets the private status bar height field of
            // FormsAppCompatActivity to 0, so no space is kept for the hidden bar. If the field is
            // not found, this step is skipped.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                var toolbarHeightProperty =
                    typeof(FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);

                if (toolbarHeightProperty != null)
                {
                    toolbarHeightProperty.SetValue(this, 0);
                }
            }

            // The flag is passed as SetupIOC's isLive argument, so true selects the live settings.
            var clearIoc = true;
            // Configuration is registered only when the resolver is not yet set, so recreating the
            // activity keeps the values already stored.
            if (!Resolver.IsSet)
            {
                SetupIOC(clearIoc);
            }

            base.OnCreate(bundle);

            FFImageLoading.Forms.Droid.CachedImageRenderer.Init();

            // Must run after SetupIOC, because it reads the FlurryKey value that SetupIOC stores.
            SetupFlurry();

            Popup.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);

            // WebView remote debugging is on only when the Debuggable bit is set in the
            // application flags.
            Android.Webkit.WebView.SetWebContentsDebuggingEnabled((ApplicationInfo.Flags & ApplicationInfoFlags.Debuggable) != 0);

            Xamarin.Forms.Forms.Init(this, bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);

            // The shared App is loaded last, so every platform init above has run before Forms
            // pages are built.
            LoadApplication(new Shared.App());
        }
        // Verbose Flurry logging is enabled and the agent is started only for a non-empty key. A
        // null or empty key leaves analytics off.
        private void SetupFlurry()
        {
            var applicationService = Resolver.Resolve<IApplicationService>();
            var flyurkey = applicationService.RetrieveValue<string>("FlurryKey");

            if (!String.IsNullOrEmpty(flyurkey))
            {
                Flurry.Analytics.FlurryAgent.SetLogEnabled(true);
                Flurry.Analytics.FlurryAgent.SetLogEvents(true);
                Flurry.Analytics.FlurryAgent.SetLogLevel(Android.Util.LogPriority.Verbose);
                Flurry.Analytics.FlurryAgent.Init(this, flyurkey);
            }
        }

        // Loads the resolver's registrations, then stores header, credential and installed version
        // values in the application service. isLive chooses between the live and dev base and API
        // URLs and sets the matching application state. ApiUrl is the base URL with the API script
        // name appended directly, so a base from PORTAL_URL is expected to end with a slash.
        private void SetupIOC(bool isLive)
        {
            Resolver.AutoLoad();

            var context = ApplicationContext;
            // Flags of 0 request no extra package data; only VersionName is read from the result.
            var info = context.PackageManager.GetPackageInfo(context.PackageName, (Android.Content.PM.PackageInfoFlags)0);
            var version = info.VersionName;
            var applicationService = Resolver.Resolve<IApplicationService>();

            applicationService.SetValue("User-Agent", "Wildtime").SetValue("PublicKey", "YOUR_PUBLIC_KEY")
                    .SetValue("SecretKey", "YOUR_SECRET_KEY")
                    .SetValue("ConsumerKey", "YOUR_CONSUMER_KEY")
                    .SetValue("SecretKeyApp", "YOUR_APP_SECRET_KEY")
                    .SetValue("Version", version);

            if (isLive)
            {
                // PORTAL_URL, when set, points the app at another portal, e.g. http://127.0.0.1:5080/.
                var portalUrl = System.Environment.GetEnvironmentVariable("PORTAL_URL") ?? "https://portal.example/";
                applicationService.SetValue("BaseUrl", portalUrl)
                    .SetValue("ApiUrl", portalUrl + "api.php/")
                    .SetValue("FlurryKey", "YOUR_FLURRY_KEY")
                    .SetApplicationState(ApplicationState.Live);
            }
            else
            {
                applicationService.SetValue("BaseUrl", "https://portal-uat.example/")
                    .SetValue("ApiUrl", "https://portal-uat.example/api.php/")
                    .SetValue("FlurryKey", "YOUR_FLURRY_KEY")
                    .SetApplicationState(ApplicationState.Dev);
            }
        }

        // The same result arrays are given to the Plugin.Permissions handler, then to Essentials,
        // and then to the base handler.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        // Background music is switched off whenever the activity leaves the foreground.
        protected override void OnPause()
        {
            base.OnPause();
            Shared.App.Instance.SetBackgroundMusic(false);
        }

        // Resume calls ToggleBackgroundMusic rather than switching music on, so the outcome
        // depends on the shared App's state.
        protected override void OnResume()
        {
            base.OnResume();
            Shared.App.Instance.ToggleBackgroundMusic();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
