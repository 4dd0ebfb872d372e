/*
 * A list cell with a bindable background colour that is copied onto the View it hosts, and that
 * flashes that colour when tapped. Setting the property pushes the colour to the View if one
 * exists. A later change of View re-applies a colour that was already set. The tap handler is
 * attached when the cell appears and detached when it disappears, so taps are only handled in
 * between.
 */
using System;
using SOLRANEX.Forms.Extensions;
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls.Cells
{
    public class ExViewCell : Xamarin.Forms.ViewCell
    {
        // ReSharper disable once ExplicitCallerInfoArgument
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(
                nameof(BackgroundColor),
                typeof (Xamarin.Forms.Color),
                typeof (ExViewCell),
                Xamarin.Forms.Color.Default,
                BindingMode.OneWay,
                propertyChanged:
                    (bindable, oldValue, newValue) =>
                        ((ExViewCell) bindable).OnBackgroundColorPropertyChanged((Xamarin.Forms.Color) oldValue, (Xamarin.Forms.Color)newValue)
                );

        /// <summary>
        /// Default means no colour was chosen, and the tap effect is skipped for both Default and
        /// Transparent.
        /// </summary>
        public Xamarin.Forms.Color BackgroundColor
        {
            get { return (Xamarin.Forms.Color) GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the removal in OnDisappearing.
            Tapped += ExViewCell_Tapped;
        }

        private void ExViewCell_Tapped(object sender, EventArgs e)
        {
            // Any running tap animation on the View is cancelled before a new one is started.
            View.CancelTapAnimation();
            if (BackgroundColor != Xamarin.Forms.Color.Default && BackgroundColor != Xamarin.Forms.Color.Transparent)
            {
                // OnTap gets the cell colour, the same colour with its alpha multiplied by 0.5
                // (opaque 1.0 becomes 0.5), and a setter that writes each value it is given to the
                // View's background.
                View.OnTap(BackgroundColor, BackgroundColor.MultiplyAlpha(0.5), v => View.BackgroundColor = v);
            }
        }

        private void OnBackgroundColorPropertyChanged(Xamarin.Forms.Color oldValue, Xamarin.Forms.Color newValue)
        {
            // Without a View yet, the new colour is only kept in the property until the View is set.
            if (this.View != null)
            {
                View.BackgroundColor = newValue;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A colour set before the View gets pushed onto it once the View arrives.
            if (propertyName == nameof(View) && IsSet(BackgroundColorProperty))
            {
                // The current colour is passed as both old and new because only the new value is
                // applied.
                OnBackgroundColorPropertyChanged(BackgroundColor, BackgroundColor);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Tapped -= ExViewCell_Tapped;
        }
    }
}
