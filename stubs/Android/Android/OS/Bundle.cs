// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.OS.Bundle, a string-keyed value map.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public ICollection<string> KeySet()
        {
            return _Values.Keys;
        }

        public void PutString(string key, string value)
        {
            // A null key throws here; Android's Bundle accepts one.
            _Values[key] = value;
        }

        public string GetString(string key)
        {
            return _Values.TryGetValue(key, out var value) ? value as string : null;
        }
    }
}
