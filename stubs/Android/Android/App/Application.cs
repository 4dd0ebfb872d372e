// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.App.Application and its static Context.
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// The app's process-wide context.
    /// </summary>
    public class Application : ContextWrapper
    {
        private static readonly Application _Context = new Application();

        public static Context Context
        {
            get { return _Context; }
        }

        public override Context ApplicationContext
        {
            get { return this; }
        }
    }
}
