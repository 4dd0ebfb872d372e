// Stand-in for Xamarin.Forms.Maps (not served on NuGet here): a region of a map around a centre.
namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A region given by its centre and its height and width in degrees.
    /// </summary>
    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = System.Math.Min(System.Math.Max(latitudeDegrees, 8.98e-6), 90.0);
            LongitudeDegrees = System.Math.Min(System.Math.Max(longitudeDegrees, 8.98e-6), 180.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
