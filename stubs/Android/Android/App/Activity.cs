// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.App.Activity with its lifecycle and window.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// An activity. Android calls its lifecycle methods; here the launcher or a test does, through
    /// the Perform* methods.
    /// </summary>
    public class Activity : ContextWrapper
    {
        public Window Window { get; } = new Window();

        #region Lifecycle drive (the system's part)

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
        }

        public void PerformResume()
        {
            OnResume();
        }

        public void PerformPause()
        {
            OnPause();
        }

        public void PerformStop()
        {
            OnStop();
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }

        #endregion

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}
