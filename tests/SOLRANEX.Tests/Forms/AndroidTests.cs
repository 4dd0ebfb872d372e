/*
 * Runs the Android renderers of the custom web and game views on the test platform. _Show hosts a
 * view in a fresh activity's app, logs every Navigating and Navigated event together with the
 * view's IsLoading flag, and returns the native web view, whose LoadTask, Html, Scripts, Url and
 * history the tests inspect. The tests cover loading and reloading HTML sources, sending scripts
 * to the page, the JavaScript bridge, failed loads with back and forward, the game view's bridge
 * script, and the calls the activity makes to the analytics services on resume and pause. The
 * constructor runs TestPlatform.Init and Resolver.AutoLoad before each test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SOLRANEX.App.Droid.Renderers;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Analytics;
using SOLRANEX.Forms.Android;
using SOLRANEX.Forms.Android.Controls;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Data;
using SOLRANEX.Forms.Data.Web;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using HtmlWebViewSource = SOLRANEX.Forms.Data.Web.HtmlWebViewSource;

namespace SOLRANEX.Tests.Forms
{
    public class AndroidTests
    {
        /// <summary>
        /// xunit creates a new instance for each test, so each test starts with an empty event
        /// list.
        /// </summary>
        private readonly List<string> _Events = new List<string>();

        public AndroidTests()
        {
            TestPlatform.Init();
            Resolver.AutoLoad();
        }

        /// <summary>
        /// Shows the web view in an app hosted by the activity; the platform gives it its renderer.
        /// </summary>
        private global::Android.Webkit.WebView _Show(ExWebView webView)
        {
            webView.Navigating += (sender, e) => _Events.Add("navigating " + e.Url + " " + webView.IsLoading);
            webView.Navigated += (sender, e) => _Events.Add("navigated " + e.Url + " " + e.Result + " " + webView.IsLoading);
            // Loading the application is what creates the view's renderer, which is then read back
            // from the platform.
            new SOLRANEXAppCompactActivity().LoadApplication(new Application { MainPage = new ContentPage { Content = webView } });
            return ((ExWebViewRenderer)Platform.GetRenderer(webView)).Control;
        }

        [Fact]
        public async Task ExWebView_LoadsItsHtmlSourceAndReloadsWhenTheSourceChanges()
        {
            var source = new HtmlWebViewSource { Html = "<p>one</p>" };
            var webView = new ExWebView { Source = source };
            var native = _Show(webView);
            // Loads finish asynchronously, so LoadTask is awaited before each check.
            await native.LoadTask;

            Assert.True(native.Settings.JavaScriptEnabled);
            Assert.Equal("<p>one</p>", native.Html);
            // An HTML source without a BaseUrl loads against the app's asset folder; IsLoading is
            // true while navigating and false once navigated.
            Assert.Equal(new[] { "navigating file:///android_asset/ True", "navigated file:///android_asset/ Success False" }, _Events);

            // Changing Html on the same source object also reloads the page, not only assigning a
            // new source.
            source.Html = "<p>two</p>";
            await native.LoadTask;
            Assert.Equal("<p>two</p>", native.Html);

            webView.Source = new HtmlWebViewSource { Html = "<p>three</p>", BaseUrl = "http://127.0.0.1/" };
            await native.LoadTask;
            Assert.Equal("<p>three</p>", native.Html);
            // With a BaseUrl, the navigation reports that URL instead of the asset folder.
            Assert.Equal("navigated http://127.0.0.1/ Success False", _Events.Last());
        }

        [Fact]
        public async Task ExWebView_SendsRequestedScriptsToThePage()
        {
            var requester = new EvalRequester();
            var webView = new ExWebView { EvalRequester = requester };
            var native = _Show(webView);

            requester.Eval("game.start()");
            // The empty script is dropped, so only one script reaches the page.
            requester.Eval("");

            Assert.Equal(new[] { "game.start()" }, native.Scripts);
        }

        [Theory]
        [InlineData("{\"action\":\"complete\",\"message\":\"won\"}", "complete won")]
        [InlineData("not json", null)]
        public void ExWebView_BridgeReceiveRunsTheRecievedCommand(string json, string expected)
        {
            string received = null;
            // The bridge parses the JSON into a JavascriptResponse and runs the command with it;
            // text that is not JSON leaves the command unrun, so received stays null.
            var webView = new ExWebView { RecievedCommand = new Command<JavascriptResponse>(r => received = r.Action + " " + r.Message) };
            var native = _Show(webView);

            ((ExWebViewBridge)native.JavascriptInterfaces[ExWebViewRenderer.BridgeName]).Receive(json);

            Assert.Equal(expected, received);
        }

        [Fact]
        public async Task ExWebView_ReportsAFailedLoadAndKeepsItsHistory()
        {
            // Both URLs use port 1 on loopback, and the test expects each load to fail.
            var webView = new ExWebView { Source = "http://127.0.0.1:1/a" };
            var native = _Show(webView);
            await native.LoadTask;
            webView.Source = "http://127.0.0.1:1/b";
            await native.LoadTask;

            Assert.Equal("navigated http://127.0.0.1:1/b Failure False", _Events.Last());
            // Two loads, each raising one navigating and one navigated event, make four events.
            Assert.Equal(4, _Events.Count);
            // Failed pages still enter the history, so going back is possible.
            Assert.True(webView.CanGoBack);

            webView.GoBack();
            await native.LoadTask;
            Assert.Equal("http://127.0.0.1:1/a", native.Url);
            Assert.True(webView.CanGoForward);
        }

        [Fact]
        public async Task HTMLGameView_SendsItsBridgeHelpersToTheLoadedPage()
        {
            // A raw TCP listener lets the test decide when the page answers.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var view = new HTMLGameView { Source = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/" };
            new SOLRANEXAppCompactActivity().LoadApplication(new Application { MainPage = new ContentPage { Content = view } });
            var native = ((HTMLGameViewRenderer)Platform.GetRenderer(view)).Control;

            // While the page is on its way, no script has gone to the document it replaces.
            using (var client = await listener.AcceptTcpClientAsync())
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream);
                // Reads the request's header lines up to the blank line that ends them, then holds
                // the answer back.
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
                {
                }
                // Checked while the response is still held back: no script has been sent to the
                // page being replaced.
                Assert.Empty(native.Scripts);
                // Content-Length 11 matches the 11-byte body, and Connection: close ends the
                // exchange when the client is disposed.
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 11\r\nConnection: close\r\n\r\n<p>game</p>"));
            }
            listener.Stop();
            await native.LoadTask;

            Assert.Equal("<p>game</p>", native.Html);
            // Once the page has loaded, exactly one script is sent, and it sets up
            // window.SolranexBridge.
            Assert.Contains("window.SolranexBridge", Assert.Single(native.Scripts));
        }

        [Fact]
        public void SOLRANEXAppCompactActivity_GivesItselfToEveryAnalyticsServiceOnResumeAndPause()
        {
            var activity = new SOLRANEXAppCompactActivity();

            activity.PerformResume();
            activity.PerformPause();

            // Only the RecordingAnalyticsService instances are checked; the scan registers two of
            // them.
            var services = Resolver.ResolveAll<IAnalyticsService>().OfType<RecordingAnalyticsService>().ToList();
            Assert.Equal(2, services.Count);
            // Each one received resume and then pause, with the activity's type name as the
            // argument.
            Assert.All(services, s => Assert.Equal(new[] { "resume SOLRANEXAppCompactActivity", "pause SOLRANEXAppCompactActivity" }, s.Calls));
        }
    }
}
