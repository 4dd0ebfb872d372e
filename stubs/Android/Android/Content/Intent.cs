// Stand-in for Xamarin.Android (Mono.Android, not usable here): the Intent action and category names.
namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
    }
}
