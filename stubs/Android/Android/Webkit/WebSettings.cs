// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Webkit.WebSettings, holding the settings.
namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        private bool _SupportZoom = true;

        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;

        public bool BuiltInZoomControls { get; set; }

        public bool DisplayZoomControls { get; set; } = true;

        public bool AllowFileAccess { get; set; }

        public void SetSupportZoom(bool support)
        {
            _SupportZoom = support;
        }

        public bool SupportZoom()
        {
            return _SupportZoom;
        }
    }
}
