using System;
using System.IO;
using System.Reflection;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Installs the Android stand-in's Xamarin.Forms platform once, so tests can use Xamarin.Forms.
    /// </summary>
    public static class TestPlatform
    {
        private static readonly object _Lock = new object();
        private static bool _Initialized;

        /// <summary>
        /// Loads the project's assemblies (their ExportRenderer attributes are registered from the
        /// loaded assemblies), then runs Forms.Init. Safe to call from every test.
        /// </summary>
        public static void Init()
        {
            lock (_Lock)
            {
                if (_Initialized)
                {
                    return;
                }

                foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "SOLRANEX*.dll"))
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(path));
                }

                global::Xamarin.Forms.Forms.Init(global::Android.App.Application.Context, null);
                _Initialized = true;
            }
        }
    }
}
