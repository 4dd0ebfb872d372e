/*
 * Hosts an ExWebView in a native Android web view and carries messages both ways. OnElementChanged
 * creates the native view once, attaches an ExWebViewClient for page events and an ExWebViewBridge
 * under BridgeName for calls from the page, and moves the request handlers from the old element to
 * the new one. The element's Source decides what to load by calling back LoadUrl or LoadHtml
 * through IWebViewDelegate. Page events flow from the client to the element as Navigating and
 * Navigated and refresh CanGoBack and CanGoForward, while text a page sends to the bridge becomes
 * a JavascriptResponse for the element's RecievedCommand.
 */
using System;
using System.ComponentModel;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Serialization;
using SOLRANEX.Forms.Android.Controls;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Data;
using SOLRANEX.Forms.Data.Web;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IWebViewController = SOLRANEX.Forms.Controls.IWebViewController;
using WebNavigatedEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatedEventArgs;
using WebNavigatingEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatingEventArgs;

[assembly: ExportRenderer(typeof(ExWebView), typeof(ExWebViewRenderer))]

namespace SOLRANEX.Forms.Android.Controls
{
    /// <summary>
    /// Renders an ExWebView with an Android WebView: loads its Source (again when it changes),
    /// evaluates the scripts its EvalRequested carries, goes back and forward, switches
    /// acceleration, reports page start, finish and error as SendNavigating/SendNavigated, and
    /// adds the JavaScript bridge <see cref="BridgeName"/> whose receive(json) runs RecievedCommand.
    /// </summary>
    public class ExWebViewRenderer : ViewRenderer<ExWebView, global::Android.Webkit.WebView>, IWebViewDelegate
    {
        /// <summary>
        /// The name a page calls the bridge by: BridgeName.receive(json).
        /// </summary>
        public const string BridgeName = "ExWebViewBridge";

        public ExWebViewRenderer(global::Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ExWebView> e)
        {
            base.OnElementChanged(e);
            // The native view is built only when none exists, so a renderer moved to another
            // element keeps the same web view, client and settings. JavaScript must be on for
            // scripts and the bridge to work, and DOM storage lets pages use localStorage.
            if (Control == null)
            {
                var webView = new global::Android.Webkit.WebView(Context);
                webView.SetWebViewClient(new ExWebViewClient(this));
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.DomStorageEnabled = true;
                SetNativeControl(webView);
            }

            // Unhooking the old element first stops its requests from reaching this web view. The
            // bridge is removed under the same name it is added with below.
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface(BridgeName);
                e.OldElement.EvalRequested -= _OnEvalRequested;
                e.OldElement.GoBackRequested -= _OnGoBackRequested;
                e.OldElement.GoForwardRequested -= _OnGoForwardRequested;
                e.OldElement.SetAndroidAccelerationRequested -= _OnSetAndroidAccelerationRequested;
            }
            if (e.NewElement != null)
            {
                Control.AddJavascriptInterface(new ExWebViewBridge(this), BridgeName);
                e.NewElement.EvalRequested += _OnEvalRequested;
                e.NewElement.GoBackRequested += _OnGoBackRequested;
                e.NewElement.GoForwardRequested += _OnGoForwardRequested;
                e.NewElement.SetAndroidAccelerationRequested += _OnSetAndroidAccelerationRequested;
                // Loading after the handlers are attached shows the new element's Source at once,
                // without waiting for a Source change.
                _Load();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only replacing the Source property reloads. Other property changes are left to the
            // base renderer.
            if (e.PropertyName == ExWebView.SourceProperty.PropertyName)
                _Load();
        }

        public void LoadHtml(string html, string baseUrl)
        {
            // Without a base URL, relative links in the HTML resolve against the app's asset
            // folder. The HTML is passed as UTF-8 text/html with no history URL.
            Control.LoadDataWithBaseURL(baseUrl ?? "file:///android_asset/", html, "text/html", "UTF-8", null);
        }

        public void LoadUrl(string url)
        {
            Control.LoadUrl(url);
        }

        /// <summary>
        /// Keeps the element's CanGoBack/CanGoForward in step with the web view's history.
        /// </summary>
        internal void UpdateCanGoBackForward()
        {
            // Page events can still arrive after the element or the native view is gone, so both
            // are checked before use.
            if (Element == null || Control == null)
                return;
            var controller = (IWebViewController)Element;
            controller.CanGoBack = Control.CanGoBack();
            controller.CanGoForward = Control.CanGoForward();
        }

        private void _Load()
        {
            // The source picks the loader, for example a UrlWebViewSource calls LoadUrl with its
            // Url. Nothing loads while Source is null or before the native view exists.
            if (Element?.Source != null && Control != null)
                Element.Source.Load(this);
        }

        private void _OnEvalRequested(object sender, EvalRequested e)
        {
            // No result callback is given, so whatever the script returns is discarded.
            Control?.EvaluateJavascript(e.Script, null);
        }

        private void _OnGoBackRequested(object sender, EventArgs e)
        {
            // The history flags are refreshed even when there was nowhere to go.
            if (Control != null && Control.CanGoBack())
                Control.GoBack();
            UpdateCanGoBackForward();
        }

        private void _OnGoForwardRequested(object sender, EventArgs e)
        {
            if (Control != null && Control.CanGoForward())
                Control.GoForward();
            UpdateCanGoBackForward();
        }

        private void _OnSetAndroidAccelerationRequested(object sender, bool isAccelerationOn)
        {
            Control?.SetLayerType(isAccelerationOn ? global::Android.Views.LayerType.Hardware : global::Android.Views.LayerType.Software, null);
        }
    }

    /// <summary>
    /// Reports the web view's page events to the renderer's element. An error ends the navigation
    /// as a failure, and the finish that follows it is not reported again.
    /// </summary>
    public class ExWebViewClient : global::Android.Webkit.WebViewClient
    {
        private readonly ExWebViewRenderer _Renderer;
        /// <summary>
        /// Set by an error and cleared at the next page start, so it covers one navigation.
        /// </summary>
        private bool _HasFailed;

        public ExWebViewClient(ExWebViewRenderer renderer)
        {
            _Renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        }

        public override void OnPageStarted(global::Android.Webkit.WebView view, string url, global::Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            _HasFailed = false;
            _Renderer.Element?.SendNavigating(new WebNavigatingEventArgs(url));
        }

        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // Example: start, then error, then finish for one URL gives Navigating followed by
            // Navigated with Failure, and the finish is ignored. Start then finish with no error
            // gives Navigated with Success.
            if (_HasFailed || _Renderer.Element == null)
                return;
            _Renderer.UpdateCanGoBackForward();
            _Renderer.Element.SendNavigated(new WebNavigatedEventArgs(url, WebNavigationResult.Success));
        }

        public override void OnReceivedError(global::Android.Webkit.WebView view, global::Android.Webkit.IWebResourceRequest request, global::Android.Webkit.WebResourceError error)
        {
            base.OnReceivedError(view, request, error);
            _HasFailed = true;
            _Renderer.UpdateCanGoBackForward();
            // The URL comes from the failed request and is null when the request or its URL is
            // missing.
            _Renderer.Element?.SendNavigated(new WebNavigatedEventArgs(request?.Url?.ToString(), WebNavigationResult.Failure));
        }
    }

    /// <summary>
    /// The page's way back: receive(json) reads a JavascriptResponse and runs the element's
    /// RecievedCommand with it. Text that is not a response is dropped.
    /// </summary>
    public class ExWebViewBridge : Java.Lang.Object
    {
        /// <summary>
        /// Held weakly, so the bridge the web view keeps does not keep the renderer alive. Once the
        /// renderer is collected, incoming calls are dropped.
        /// </summary>
        private readonly WeakReference<ExWebViewRenderer> _Renderer;

        public ExWebViewBridge(ExWebViewRenderer renderer)
        {
            _Renderer = new WeakReference<ExWebViewRenderer>(renderer);
        }

        /// <summary>
        /// These two attributes expose the method to page scripts as receive on the bridge object.
        /// </summary>
        [global::Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("receive")]
        public void Receive(string data)
        {
            JavascriptResponse response = null;
            try
            {
                // JSON that cannot be read throws here and is swallowed, which leaves response
                // null.
                response = Resolver.Resolve<ISerializationService>().GetSerializer().Deserialize<JavascriptResponse>(data);
            }
            catch (Exception)
            {
            }

            ExWebViewRenderer renderer;
            // A message is dropped when it did not parse, when the renderer is gone, or when no
            // element is attached.
            if (response == null || !_Renderer.TryGetTarget(out renderer) || renderer.Element == null)
                return;

            var command = renderer.Element.RecievedCommand;
            if (command != null && command.CanExecute(response))
                command.Execute(response);
        }
    }
}
