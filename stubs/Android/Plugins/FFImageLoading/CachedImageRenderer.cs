// Stand-in for Xamarin.FFImageLoading.Forms (not served on NuGet here): the Android renderer's Init.
namespace FFImageLoading.Forms.Droid
{
    public static class CachedImageRenderer
    {
        /// <summary>
        /// The app shows no CachedImage, so there is nothing to set up.
        /// </summary>
        public static void Init(bool? enableFastRenderer = null)
        {
        }
    }
}
