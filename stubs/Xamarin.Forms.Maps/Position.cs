// Stand-in for Xamarin.Forms.Maps (not served on NuGet here): a latitude/longitude pair.
namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A point on the earth in degrees.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = System.Math.Min(System.Math.Max(latitude, -90.0), 90.0);
            Longitude = System.Math.Min(System.Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
