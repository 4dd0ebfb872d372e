// Stand-in for Xamarin.Forms.Platform.Android (needs Xamarin.Android, not usable here): the IPlatformServices, the
// animation ticker, the device info and the system resources Forms.Init installs.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// There is no UI thread: work sent to the main thread runs at once on the caller's thread, one
    /// caller at a time, and timers fire on the thread pool.
    /// </summary>
    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient _Http = new HttpClient();

        /// <summary>
        /// Held while main-thread work or an animation frame runs. Xamarin.Forms keeps its animations
        /// in unlocked static tables that only the UI thread may touch, so callers and the ticker take
        /// turns on this lock.
        /// </summary>
        internal static readonly object MainThread = new object();

        public bool IsInvokeRequired
        {
            get { return !Monitor.IsEntered(MainThread); }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            lock (MainThread)
            {
                action();
            }
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            var hex = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                hex.Append(b.ToString("x2"));
            }

            return hex.ToString();
        }

        /// <summary>
        /// Xamarin.Forms' own Android sizes, in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// Nothing is measured on a screen: a view with a renderer asks for the renderer's minimum
        /// size, any other for its WidthRequest/HeightRequest.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            if (Platform.GetRenderer(view) is IVisualElementRenderer renderer)
            {
                var density = Forms.Context?.Resources.DisplayMetrics.Density ?? 1f;
                var minimum = renderer.MinimumSizeInPixels();
                var size = new Size(minimum.Width / density, minimum.Height / density);
                return new SizeRequest(size, size);
            }

            var request = new Size(Math.Max(view.WidthRequest, 0), Math.Max(view.HeightRequest, 0));
            return new SizeRequest(request, request);
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await _Http.GetAsync(uri, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage();
        }

        /// <summary>
        /// Device.OpenUri hands the URI to the system, as Launcher does.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Xamarin.Essentials.Launcher.Record(uri.ToString());
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Runs the callback on the thread pool every interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            });
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// Drives Xamarin.Forms animations from a 60 Hz thread-pool timer, on the main thread.
    /// </summary>
    internal class AndroidTicker : Ticker
    {
        private readonly object _Lock = AndroidPlatformServices.MainThread;
        private Timer _Timer;

        public override int Insert(Func<long, bool> timeout)
        {
            lock (_Lock)
            {
                return base.Insert(timeout);
            }
        }

        public override void Remove(int handle)
        {
            lock (_Lock)
            {
                base.Remove(handle);
            }
        }

        protected override void EnableTimer()
        {
            _Timer = _Timer ?? new Timer(_ =>
            {
                lock (_Lock)
                {
                    SendSignals(-1);
                }
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _Timer?.Dispose();
            _Timer = null;
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        private readonly global::Android.Util.DisplayMetrics _Metrics;

        public AndroidDeviceInfo(global::Android.Content.Context context)
        {
            _Metrics = context.Resources.DisplayMetrics;
        }

        public override Size PixelScreenSize
        {
            get { return new Size(_Metrics.WidthPixels, _Metrics.HeightPixels); }
        }

        public override Size ScaledScreenSize
        {
            get { return new Size(_Metrics.WidthPixels / _Metrics.Density, _Metrics.HeightPixels / _Metrics.Density); }
        }

        public override double ScalingFactor
        {
            get { return _Metrics.Density; }
        }
    }

    /// <summary>
    /// The platform's own styles: none.
    /// </summary>
    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
