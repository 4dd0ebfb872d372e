// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.OS.Environment, public folders under a temp path.
using System.IO;

namespace Android.OS
{
    /// <summary>
    /// The device's shared storage: folders under &lt;temp&gt;/solranex-android/storage.
    /// </summary>
    public static class Environment
    {
        public static readonly string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(Path.GetTempPath(), "solranex-android", "storage", type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
