// Stand-in for Plugin.CurrentActivity (not served on NuGet here): keeps the current activity.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Init only stores the activity, while the real plugin also follows later activities through
    /// lifecycle callbacks.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    internal class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public Context AppContext
        {
            get { return Activity?.ApplicationContext ?? Application.Context; }
        }

        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}
