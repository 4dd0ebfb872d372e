// Stand-in for Xamarin.Essentials (its .NET build throws NotImplementedInReferenceAssemblyException): Launcher,
// VersionTracking and Platform as the app calls them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Hands URIs to the stand-in device, which records and prints them in place of opening them.
    /// </summary>
    public static class Launcher
    {
        private static readonly string[] _HandledSchemes = { "http", "https", "mailto", "tel" };

        /// <summary>
        /// Every URI the app asked the system to open (Launcher.TryOpenAsync and Device.OpenUri), in order.
        /// </summary>
        public static List<string> RequestedUris { get; } = new List<string>();

        /// <summary>
        /// Records the URI and tells whether the device has an app for it (a browser, mail and
        /// phone app: http, https, mailto, tel).
        /// </summary>
        public static Task<bool> TryOpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            var parsed = new Uri(uri);
            Record(uri);
            return Task.FromResult(Array.IndexOf(_HandledSchemes, parsed.Scheme) >= 0);
        }

        internal static void Record(string uri)
        {
            Console.WriteLine("OPEN: " + uri);
            lock (RequestedUris)
            {
                RequestedUris.Add(uri);
            }
        }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// The versionName of the app's manifest.
        /// </summary>
        public static string CurrentVersion
        {
            get { return Android.Content.AppManifest.VersionName; }
        }
    }

    public static class Platform
    {
        internal static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>
        /// No Essentials permission request is ever pending here, so there is nothing to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
