// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Net.Uri, a parsed URI string.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _Value;

        private Uri(string value)
        {
            _Value = value;
        }

        /// <summary>
        /// Parse accepts null here; Android throws for a null string.
        /// </summary>
        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Scheme
        {
            get
            {
                var colon = _Value?.IndexOf(':') ?? -1;
                return colon > 0 ? _Value.Substring(0, colon) : null;
            }
        }

        public override string ToString()
        {
            return _Value;
        }
    }
}
