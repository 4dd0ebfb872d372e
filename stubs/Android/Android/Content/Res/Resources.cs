// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Content.Res.Resources over the app's
// Resources folder, and the stand-in device's display.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// Gives ids to the files under Resources/&lt;type&gt;/ (copied next to the app's assemblies), and the
    /// display metrics of the stand-in device (a 1920x1080 landscape phone at 3x).
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        private readonly object _Lock = new object();
        private readonly Dictionary<string, int> _Ids = new Dictionary<string, int>();
        private readonly Dictionary<int, string> _Paths = new Dictionary<int, string>();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics
        {
            WidthPixels = 1920,
            HeightPixels = 1080,
            Density = 3f,
            ScaledDensity = 3f,
            DensityDpi = 480
        };

        /// <summary>
        /// The id of the resource file Resources/defType/name.*, or 0 when there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", defType);
            if (string.IsNullOrEmpty(name) || !Directory.Exists(folder))
            {
                return 0;
            }

            var files = Directory.GetFiles(folder);
            var path = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            if (path == null)
            {
                return 0;
            }

            lock (_Lock)
            {
                if (!_Ids.TryGetValue(path, out var id))
                {
                    id = 0x7f080000 + _Ids.Count;
                    _Ids[path] = id;
                    _Paths[id] = path;
                }

                return id;
            }
        }

        internal string GetPath(int id)
        {
            lock (_Lock)
            {
                return _Paths.TryGetValue(id, out var path) ? path : null;
            }
        }
    }
}
