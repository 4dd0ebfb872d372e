// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Content.Context and ContextWrapper.
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// The app's environment: its package, assets and resources, read from the app's output folder.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext
        {
            get { return Android.App.Application.Context; }
        }

        public virtual string PackageName
        {
            get { return AppManifest.Package; }
        }

        public virtual PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }

        public virtual ApplicationInfo ApplicationInfo
        {
            get { return new ApplicationInfo(AppManifest.Debuggable ? ApplicationInfoFlags.Debuggable : 0); }
        }

        public virtual AssetManager Assets
        {
            get { return AssetManager.Instance; }
        }

        public virtual Resources Resources
        {
            get { return Resources.Instance; }
        }
    }

    /// <summary>
    /// A context that hands everything to the app's context.
    /// </summary>
    public class ContextWrapper : Context
    {
    }
}
