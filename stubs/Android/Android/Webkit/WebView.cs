// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Webkit.WebView. It fetches http(s) pages
// with HttpClient and reports to its WebViewClient; it runs no JavaScript, it records the scripts sent to the page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;

namespace Android.Webkit
{
    /// <summary>
    /// A web view without a screen or a script engine. Pages load in the background (see
    /// <see cref="LoadTask"/>); scripts sent to the page are kept in <see cref="Scripts"/>; bridges
    /// added with AddJavascriptInterface are kept in <see cref="JavascriptInterfaces"/> so a test
    /// can play the page's part and call them.
    /// </summary>
    public class WebView : Android.Views.View
    {
        private const string _AssetPrefix = "file:///android_asset/";
        private static readonly HttpClient _Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly object _Lock = new object();
        private readonly List<string> _History = new List<string>();
        private int _HistoryIndex = -1;
        private WebViewClient _Client = new WebViewClient();

        public WebView(Context context) : base(context)
        {
        }

        public static bool WebContentsDebuggingEnabled { get; private set; }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>
        /// The URL of the page last asked for.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The body of the last page loaded (fetched, read from the assets or given as data).
        /// </summary>
        public string Html { get; private set; }

        /// <summary>
        /// Scripts sent to the page, in order: `javascript:` URLs (without the prefix) and
        /// EvaluateJavascript calls.
        /// </summary>
        public List<string> Scripts { get; } = new List<string>();

        /// <summary>
        /// The JavaScript bridges by the name the page would call them by.
        /// </summary>
        public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();

        /// <summary>
        /// Completes when every page load asked for so far has been reported to the client.
        /// </summary>
        public Task LoadTask { get; private set; } = Task.CompletedTask;

        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
            WebContentsDebuggingEnabled = enabled;
        }

        public void SetWebViewClient(WebViewClient client)
        {
            _Client = client ?? new WebViewClient();
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            lock (_Lock)
            {
                JavascriptInterfaces[interfaceName] = obj;
            }
        }

        public void RemoveJavascriptInterface(string interfaceName)
        {
            lock (_Lock)
            {
                JavascriptInterfaces.Remove(interfaceName);
            }
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            _Record(script);

            // No script runs, so the result is always null.
            resultCallback?.OnReceiveValue(null);
        }

        public void LoadUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                _Record(url.Substring("javascript:".Length));
                return;
            }

            lock (_Lock)
            {
                _History.RemoveRange(_HistoryIndex + 1, _History.Count - _HistoryIndex - 1);
                _History.Add(url);
                _HistoryIndex = _History.Count - 1;
            }

            _Navigate(url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            var url = baseUrl ?? "about:blank";
            _Enqueue(() =>
            {
                Url = url;
                Html = data;
                _Client.OnPageStarted(this, url, null);
                _Client.OnPageFinished(this, url);
                return Task.CompletedTask;
            });
        }

        public bool CanGoBack()
        {
            lock (_Lock)
            {
                return _HistoryIndex > 0;
            }
        }

        public bool CanGoForward()
        {
            lock (_Lock)
            {
                return _HistoryIndex < _History.Count - 1;
            }
        }

        public void GoBack()
        {
            string url;
            lock (_Lock)
            {
                if (_HistoryIndex <= 0)
                {
                    return;
                }

                url = _History[--_HistoryIndex];
            }

            _Navigate(url);
        }

        public void GoForward()
        {
            string url;
            lock (_Lock)
            {
                if (_HistoryIndex >= _History.Count - 1)
                {
                    return;
                }

                url = _History[++_HistoryIndex];
            }

            _Navigate(url);
        }

        private void _Record(string script)
        {
            lock (Scripts)
            {
                Scripts.Add(script);
            }
        }

        private void _Navigate(string url)
        {
            _Enqueue(async () =>
            {
                Url = url;
                _Client.OnPageStarted(this, url, null);
                try
                {
                    Html = await _Fetch(url);
                }
                catch (Exception ex)
                {
                    Html = null;
                    _Client.OnReceivedError(this, new Request(url), new WebResourceError(_ErrorCode(ex), ex.Message));
                }

                _Client.OnPageFinished(this, url);
            });
        }

        private void _Enqueue(Func<Task> load)
        {
            lock (_Lock)
            {
                LoadTask = LoadTask.ContinueWith(_ => load(), TaskScheduler.Default).Unwrap();
            }
        }

        private static async Task<string> _Fetch(string url)
        {
            if (url.StartsWith(_AssetPrefix, StringComparison.Ordinal))
            {
                return File.ReadAllText(Path.Combine(AssetManager.Root, Uri.UnescapeDataString(url.Substring(_AssetPrefix.Length))));
            }

            var uri = new Uri(url);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                throw new NotSupportedException("net::ERR_UNKNOWN_URL_SCHEME");
            }

            using (var response = await _Http.GetAsync(uri))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }

        private static ClientError _ErrorCode(Exception ex)
        {
            if (ex is TaskCanceledException)
            {
                return ClientError.Timeout;
            }

            if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                return ClientError.FileNotFound;
            }

            if (ex is UriFormatException || ex is NotSupportedException)
            {
                return ClientError.BadUrl;
            }

            if (ex.InnerException is SocketException socket)
            {
                return socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.TryAgain
                    ? ClientError.HostLookup
                    : ClientError.Connect;
            }

            return ex is HttpRequestException ? ClientError.Connect : ClientError.Unknown;
        }

        private class Request : IWebResourceRequest
        {
            public Request(string url)
            {
                Url = Android.Net.Uri.Parse(url);
            }

            public Android.Net.Uri Url { get; }

            public bool IsForMainFrame
            {
                get { return true; }
            }

            public string Method
            {
                get { return "GET"; }
            }
        }
    }
}
