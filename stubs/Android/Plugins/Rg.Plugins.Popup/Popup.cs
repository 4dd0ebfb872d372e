// Stand-in for Rg.Plugins.Popup's Android part (not served on NuGet here): Popup.Init.
using Android.Content;
using Android.OS;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// FormsAppCompatActivity shows and hides the popups of PopupNavigation, so nothing else is
        /// needed here.
        /// </summary>
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}
