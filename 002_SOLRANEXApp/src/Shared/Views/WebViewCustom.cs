using SOLRANEX.Forms.Controls;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// An ExWebView that WebViewCustomRenderer shows with pinch zoom and file access.
    /// </summary>
    public class WebViewCustom : ExWebView
    {
    }
}
