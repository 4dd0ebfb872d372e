/*
 * An Image that adds two bindable values: a border colour that defaults to black and an integer
 * border thickness that defaults to 0. No change callbacks are registered, so nothing in this
 * class reacts when they change; it only stores them.
 */
namespace SOLRANEX.Forms.Templates.Views
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;

    public class ImageCircle : Image
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(ImageCircle), Color.Black, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create("BorderThickness", typeof(int), typeof(ImageCircle), 0, BindingMode.TwoWay, null, null, null, null, null);

        public Color BorderColor
        {
            get => 
                ((Color) base.GetValue(BorderColorProperty));
            set => 
                base.SetValue(BorderColorProperty, value);
        }

        public int BorderThickness
        {
            get => 
                ((int) base.GetValue(BorderThicknessProperty));
            set => 
                base.SetValue(BorderThicknessProperty, value);
        }
    }
}
