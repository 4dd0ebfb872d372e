// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Graphics.Paint (only passed along).
namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
    }
}
