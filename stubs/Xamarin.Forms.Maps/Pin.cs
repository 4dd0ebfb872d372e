// Stand-in for Xamarin.Forms.Maps (not served on NuGet here): a pin placed on a Map.
namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A labelled point on a map.
    /// </summary>
    public class Pin : Element
    {
        /// <summary>
        /// Text shown for the pin.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Where the pin is.
        /// </summary>
        public Position Position { get; set; }
    }
}
