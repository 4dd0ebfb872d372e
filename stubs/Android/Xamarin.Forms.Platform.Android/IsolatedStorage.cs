// Stand-in for Xamarin.Forms.Platform.Android's isolated storage (Xamarin.Android is not usable here): the app's
// private files, kept in a folder under the temp path (Xamarin.Forms caches downloaded images there).
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class IsolatedStorage : IIsolatedStorageFile
    {
        private static readonly string _Root = Path.Combine(Path.GetTempPath(), "solranex-android", "files");

        private static string _Full(string path) => Path.Combine(_Root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(_Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(_Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(_Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(_Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // Missing parent folders are created before opening, unlike Xamarin.Forms, whose
            // isolated store's OpenFile does not create them.
            Directory.CreateDirectory(Path.GetDirectoryName(_Full(path)));
            return Task.FromResult<Stream>(new FileStream(_Full(path), mode, access, share));
        }
    }
}
