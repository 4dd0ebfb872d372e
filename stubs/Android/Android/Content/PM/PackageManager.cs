// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Content.PM package information from the manifest.
using System;

namespace Android.Content.PM
{
    /// <summary>
    /// Knows the one installed package: the app, as its AndroidManifest.xml describes it.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>
        /// Knows only the package named in the app's manifest and ignores flags, while Android
        /// looks up any installed package and fills in what the flags request.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (!AppManifest.Exists || packageName != AppManifest.Package)
            {
                throw new NameNotFoundException(packageName);
            }

            return new PackageInfo
            {
                PackageName = AppManifest.Package,
                VersionName = AppManifest.VersionName,
                VersionCode = AppManifest.VersionCode
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public ApplicationInfo(ApplicationInfoFlags flags)
        {
            Flags = flags;
        }

        public ApplicationInfoFlags Flags { get; set; }
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        Debuggable = 2
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
