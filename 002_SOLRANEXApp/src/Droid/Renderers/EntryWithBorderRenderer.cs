/*
 * Draws a square-cornered outline around EntryWithBorder fields on Android, in the element's
 * BorderErrorColor while IsBorderErrorVisible is true and in light gray otherwise. The border is
 * built when a native control and element first pair up and is rebuilt whenever
 * IsBorderErrorVisible changes; both paths go through UpdateBorders.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using SOLRANEX.App.Shared.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(EntryWithBorder), typeof(SOLRANEX.App.Droid.Renderers.EntryWithBorderRenderer))]

namespace SOLRANEX.App.Droid.Renderers
{
    public class EntryWithBorderRenderer : EntryRenderer
    {
        public EntryWithBorderRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Returns early when there is no native control to style, and when the element is
            // being detached rather than attached.
            if (Control == null || e.NewElement == null)
            {
                return;
            }

            UpdateBorders();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
            {
                return;
            }
            else if (e.PropertyName == EntryWithBorder.IsBorderErrorVisibleProperty.PropertyName)
            {
                UpdateBorders();
            }
        }

        /// <summary>
        /// Each call makes a new rectangle drawable with a 3-pixel stroke and no corner rounding,
        /// then replaces the control's whole background with it.
        /// </summary>
        private void UpdateBorders()
        {
            GradientDrawable g = new GradientDrawable();
            g.SetShape(ShapeType.Rectangle);
            g.SetCornerRadius(0f);
            if (((EntryWithBorder)Element).IsBorderErrorVisible)
            {
                g.SetStroke(3, ((EntryWithBorder)Element).BorderErrorColor.ToAndroid());
            }
            else
            {
                g.SetStroke(3, Android.Graphics.Color.LightGray);
                Control.SetBackground(g);
            }
            Control.SetBackground(g);
        }
    }
}
