// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Graphics.Color, an ARGB colour.
namespace Android.Graphics
{
    public struct Color
    {
        public static readonly Color LightGray = new Color(0xD3, 0xD3, 0xD3, 0xFF);

        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public int ToArgb()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString()
        {
            return $"Color [A={A}, R={R}, G={G}, B={B}]";
        }
    }
}
