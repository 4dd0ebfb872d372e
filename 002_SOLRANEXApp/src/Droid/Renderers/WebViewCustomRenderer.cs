/*
 * Android renderer for WebViewCustom that enables pinch zoom with the on-screen zoom buttons
 * hidden, and allows file access. Any sender can switch zoom support at runtime by sending a bool
 * through MessagingCenter under the "zoom" message.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using SOLRANEX.Forms.Android.Controls;
using Xamarin.Forms;
using SOLRANEX.App.Shared.Views;

[assembly: ExportRenderer(typeof(WebViewCustom), typeof(SOLRANEX.App.Droid.Renderers.WebViewCustomRenderer))]

namespace SOLRANEX.App.Droid.Renderers
{
    class WebViewCustomRenderer : ExWebViewRenderer
    {
        public WebViewCustomRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Control != null)
            {
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                Control.Settings.SetSupportZoom(true);
                Control.Settings.AllowFileAccess = true;
                // These settings are reapplied on every property change. Unsubscribing first keeps
                // a single zoom handler per renderer instead of adding another one on each change.
                MessagingCenter.Unsubscribe<object, bool>(this, "zoom");
                MessagingCenter.Subscribe<object, bool>(this, "zoom", (sender1, arg) =>
                {
                    Control.Settings.SetSupportZoom(arg);
                });

            }
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
