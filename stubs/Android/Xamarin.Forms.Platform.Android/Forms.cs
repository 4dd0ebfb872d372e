// Stand-in for Xamarin.Forms.Platform.Android (needs Xamarin.Android, not usable here): Forms.Init installs the
// platform services Xamarin.Forms needs and registers the [assembly: ExportRenderer] renderers.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly object _Lock = new object();

        /// <summary>
        /// The context given to Init; renderers made without one use it.
        /// </summary>
        internal static Context Context { get; private set; }

        /// <summary>
        /// Installs Device.PlatformServices and Device.Info, the system resources, and registers the
        /// ExportRenderer attributes of the loaded assemblies (and of those the activity's assembly
        /// refers to). It can be called again, for example after more assemblies have loaded.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            lock (_Lock)
            {
                Context = activity;
                Device.PlatformServices = new AndroidPlatformServices();
                Device.Info = new AndroidDeviceInfo(activity ?? Android.App.Application.Context);
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                _LoadReferences(activity?.GetType().Assembly, new HashSet<string>());
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            }
        }

        private static void _LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            if (assembly == null || !seen.Add(assembly.FullName))
            {
                return;
            }

            foreach (var name in assembly.GetReferencedAssemblies())
            {
                Assembly reference;
                try
                {
                    reference = System.AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name.FullName)
                        ?? Assembly.Load(name);
                }
                catch (System.IO.IOException)
                {
                    continue;
                }

                _LoadReferences(reference, seen);
            }
        }
    }

    /// <summary>
    /// Registers a renderer (the second type) for a Xamarin.Forms element type (the first).
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(System.Type handler, System.Type target) : base(handler, target)
        {
        }
    }
}
