// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Content.Res.AssetManager over the app's Assets folder.
using System;
using System.IO;

namespace Android.Content.Res
{
    /// <summary>
    /// Opens the files the app ships under Assets (copied next to its assemblies).
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(Root, fileName));
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(Root, fileName);
            return new AssetFileDescriptor(path, new FileInfo(path).Length);
        }
    }
}
