// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Graphics.Drawables, holding the shape set on them.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    /// <summary>
    /// A shape with a corner radius and a stroke; nothing is drawn.
    /// </summary>
    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }

        public float CornerRadius { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public void SetShape(ShapeType shape)
        {
            Shape = shape;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3
    }
}
