// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.App.DownloadManager, recording completed downloads.
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// Keeps the downloads the app reports as completed, in <see cref="CompletedDownloads"/>.
    /// </summary>
    public class DownloadManager : Java.Lang.Object
    {
        private static readonly DownloadManager _Instance = new DownloadManager();

        /// <summary>
        /// Every download added with AddCompletedDownload, in order.
        /// </summary>
        public static List<CompletedDownload> CompletedDownloads { get; } = new List<CompletedDownload>();

        public static DownloadManager FromContext(Context context)
        {
            return _Instance;
        }

        /// <summary>
        /// Ignores isMediaScannerScannable and showNotification and only records the entry,
        /// returning its 1-based position as the id; Android adds it to the system download list
        /// and can show a notification.
        /// </summary>
        public long AddCompletedDownload(string title, string description, bool isMediaScannerScannable, string mimeType, string path, long length, bool showNotification)
        {
            lock (CompletedDownloads)
            {
                CompletedDownloads.Add(new CompletedDownload(title, description, mimeType, path, length));
                return CompletedDownloads.Count;
            }
        }

        public class CompletedDownload
        {
            public CompletedDownload(string title, string description, string mimeType, string path, long length)
            {
                Title = title;
                Description = description;
                MimeType = mimeType;
                Path = path;
                Length = length;
            }

            public string Title { get; }

            public string Description { get; }

            public string MimeType { get; }

            public string Path { get; }

            public long Length { get; }
        }
    }
}
