// Stand-in for Xamarin.Android (Mono.Android, not usable here): reads the app's Properties/AndroidManifest.xml,
// which the app copies next to its assemblies, as the package manager would.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content
{
    internal static class AppManifest
    {
        private static readonly XNamespace _Android = "http://schemas.android.com/apk/res/android";
        /// <summary>
        /// Loaded once; with no file, every property gives null, 0 or false.
        /// </summary>
        private static readonly Lazy<XElement> _Manifest = new Lazy<XElement>(_Load);

        public static string Path
        {
            get { return System.IO.Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"); }
        }

        public static bool Exists
        {
            get { return _Manifest.Value != null; }
        }

        public static string Package
        {
            get { return (string)_Manifest.Value?.Attribute("package"); }
        }

        public static string VersionName
        {
            get { return (string)_Manifest.Value?.Attribute(_Android + "versionName"); }
        }

        public static int VersionCode
        {
            get { return (int?)_Manifest.Value?.Attribute(_Android + "versionCode") ?? 0; }
        }

        public static bool Debuggable
        {
            get { return (bool?)_Manifest.Value?.Element("application")?.Attribute(_Android + "debuggable") ?? false; }
        }

        private static XElement _Load()
        {
            return File.Exists(Path) ? XDocument.Load(Path).Root : null;
        }
    }
}
