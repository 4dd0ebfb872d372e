// Stand-in for Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes (not served on NuGet here): they keep
// what they are given.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Every event tracked, in order: its name and a copy of its properties (or null).
        /// </summary>
        public static List<KeyValuePair<string, IDictionary<string, string>>> TrackedEvents { get; } =
            new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (TrackedEvents)
            {
                TrackedEvents.Add(new KeyValuePair<string, IDictionary<string, string>>(
                    name,
                    properties == null ? null : new Dictionary<string, string>(properties)));
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Every error tracked, in order.
        /// </summary>
        public static List<Exception> TrackedErrors { get; } = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (TrackedErrors)
            {
                TrackedErrors.Add(exception);
            }
        }
    }
}
