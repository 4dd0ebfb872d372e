/*
 * Hosts an HTMLGameView in an Android WebView and wires a two-way channel between the page and the
 * shared element. OnElementChanged creates and configures the WebView once, loads the element's
 * Source, exposes an HTMLGameBridge object to page script, and relays the element's
 * JavascriptRequest.Executed events into the page as javascript: URLs. When a page finishes
 * loading, HTMLGameWebClient injects the bundled HtmlGameJavascript.js asset and calls the
 * element's Navigated(true). Page scripts call the bridge's receive method with JSON, which is
 * deserialized to a JavascriptResponse and passed to the element's RecievedCommand.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Serialization;
using SOLRANEX.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ApplicationData = Plugin.CurrentActivity.CrossCurrentActivity;
using Java.Lang;
using System.IO;

[assembly: ExportRenderer(typeof(HTMLGameView), typeof(SOLRANEX.App.Droid.Renderers.HTMLGameViewRenderer))]

namespace SOLRANEX.App.Droid.Renderers
{
    public class HTMLGameWebClient : WebViewClient
    {
        private HTMLGameViewRenderer _renderer;

        public HTMLGameWebClient(HTMLGameViewRenderer renderer)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException("renderer");
            }

            _renderer = renderer;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            // Returns early for the exact asset-root URL, which is also the default base that
            // LoadHtml uses, and when the renderer has no element; in both cases nothing is
            // injected and Navigated is not called.
            if (this._renderer.Element == null || url == "file:///android_asset/")
            {
                return;
            }

            // The helpers go into the page that has just loaded; a script sent before the load
            // would run on the document that the load replaces.
            using (StreamReader sr = new StreamReader(Android.App.Application.Context.Assets.Open("HtmlGameJavascript.js")))
            {
                string inject_js = sr.ReadToEnd();
                view.LoadUrl("javascript: " + inject_js);
            }

            // Navigated is called only after the injection script has been sent to the page.
            this._renderer.Element.Navigated(true);

            base.OnPageFinished(view, url);
        }
    }

    public class HTMLGameViewRenderer : ViewRenderer<HTMLGameView, Android.Webkit.WebView>, IWebViewDelegate
    {
        public HTMLGameViewRenderer()
        {
            // With AutoPackage off, the base renderer does not build native views for child
            // elements, so the WebView is the only native content.
            AutoPackage = false;
        }

        protected override Android.Webkit.WebView CreateNativeControl()
        {
            return new Android.Webkit.WebView(Context);
        }

        protected override Xamarin.Forms.Size MinimumSize()
        {
            // The 40 by 40 minimum is in device-independent units, converted to pixels for the
            // current screen density.
            return new Xamarin.Forms.Size(Context.ToPixels(40), Context.ToPixels(40));
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HTMLGameView> e)
        {
            base.OnElementChanged(e);
            // The WebView is created only on the first change and is kept when elements are
            // swapped. JavaScript must be on for both the injected helpers and the bridge, and
            // media may start without a tap.
            if (Control == null)
            {
                Android.Webkit.WebView android_htmlgame_view = CreateNativeControl();
                android_htmlgame_view.SetWebViewClient(new HTMLGameWebClient(this));
                android_htmlgame_view.Settings.JavaScriptEnabled = true;
                android_htmlgame_view.Settings.DomStorageEnabled = true;
                android_htmlgame_view.Settings.MediaPlaybackRequiresUserGesture = false;
                SetNativeControl(android_htmlgame_view);
            }

            // The old element's bridge and handler are removed before the new ones are attached,
            // so a reused control never holds two bridges or forwards requests from a detached
            // element.
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("HTMLGameBridge");
                e.OldElement.JavascriptRequest.Executed -= Exectue;
            }
            if (e.NewElement != null)
            {
                Control.AddJavascriptInterface(new HTMLGameBridge(this), "HTMLGameBridge");
                Control.LoadUrl(Element.Source);
                e.NewElement.JavascriptRequest.Executed += Exectue;
            }
        }

        private void Exectue(object sender, JavascriptExec eventArg)
        {
            // Navigating to a javascript: URL runs the script in the document that is already
            // loaded instead of replacing it.
            LoadUrl("javascript:" + eventArg.Script);
        }

        public void LoadHtml(string html, string baseUrl)
        {
            // A null baseUrl falls back to the app's asset folder, so relative links in the HTML
            // resolve against bundled files.
            Control.LoadDataWithBaseURL(baseUrl == null ? "file:///android_asset/" : baseUrl, html, "text/html", "UTF-8", null);
        }

        public void LoadUrl(string url)
        {
            Control.LoadUrl(url);
        }
    }

    public class HTMLGameBridge : Java.Lang.Object
    {
        /// <summary>
        /// The reference is weak so that the object exposed to JavaScript does not keep the
        /// renderer alive.
        /// </summary>
        readonly System.WeakReference<HTMLGameViewRenderer> _HTMLGameViewRenderer;

        public HTMLGameBridge(HTMLGameViewRenderer hybridRenderer)
        {
            _HTMLGameViewRenderer = new System.WeakReference<HTMLGameViewRenderer>(hybridRenderer);
        }

        /// <summary>
        /// Returns null when the renderer has been collected or has no element.
        /// </summary>
        Command<JavascriptResponse> _getRecievedCommand()
        {
            HTMLGameViewRenderer target;

            if (_HTMLGameViewRenderer != null && _HTMLGameViewRenderer.TryGetTarget(out target))
                return target.Element?.RecievedCommand;

            return null;
        }

        /// <summary>
        /// Together these attributes make the method callable from page script as
        /// HTMLGameBridge.receive(data). Android calls it on the WebView's bridge thread, not the
        /// UI thread, so the command below runs on that thread.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("receive")]
        public void Receive(string data)
        {
            var renderer = default(HTMLGameViewRenderer);
            var rMsg = default(JavascriptResponse);
            IJsonSerializer sr = Resolver.Resolve<ISerializationService>().GetSerializer();
            
            // Malformed JSON leaves rMsg null, and the check below then returns without doing
            // anything.
            try
            {
                rMsg = sr.Deserialize<JavascriptResponse>(data);
            }
            catch (System.Exception ex) 
            { 
            }

            if (rMsg == null ||  _HTMLGameViewRenderer == null || !_HTMLGameViewRenderer.TryGetTarget(out renderer))
                return;
           
            var command = renderer.Element?.RecievedCommand;

            // CanExecute receives the message itself, so the command can reject individual
            // responses.
            if (command == null || !command.CanExecute(rMsg))
                return;

            command.Execute(rMsg);
        }
    }
}
