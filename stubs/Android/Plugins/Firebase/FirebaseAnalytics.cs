// Stand-in for the Firebase Analytics Android binding (not served on NuGet here): FirebaseAnalytics keeps the
// events it accepts.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics _Instance = new FirebaseAnalytics();
        private static readonly Regex _ValidName = new Regex("^[A-Za-z][A-Za-z0-9_]{0,39}$");

        /// <summary>
        /// Every event accepted, in order: its name and its string parameters (null for none).
        /// </summary>
        public static List<KeyValuePair<string, Dictionary<string, string>>> LoggedEvents { get; } =
            new List<KeyValuePair<string, Dictionary<string, string>>>();

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return _Instance;
        }

        /// <summary>
        /// As Firebase does, an event whose name is not 1-40 letters, digits or underscores starting
        /// with a letter is dropped (and reported on the console).
        /// </summary>
        public void LogEvent(string name, Bundle parameters)
        {
            if (name == null || !_ValidName.IsMatch(name))
            {
                Console.WriteLine("Firebase: invalid event name dropped: " + name);
                return;
            }

            Dictionary<string, string> values = null;
            if (parameters != null)
            {
                values = new Dictionary<string, string>();
                foreach (var key in parameters.KeySet())
                {
                    values[key] = parameters.GetString(key);
                }
            }

            lock (LoggedEvents)
            {
                LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(name, values));
            }
        }
    }
}
