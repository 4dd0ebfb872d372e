/*
 * Extends the Forms button with a bindable string property, CTA, whose default binding carries
 * values one way, from the source into the control.
 */
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls.Buttons
{
    public class ExButton : Button
    {
        // ReSharper disable once ExplicitCallerInfoArgument
        public static readonly BindableProperty CTAProperty = BindableProperty.Create(
                nameof(CTA),
                typeof(string),
                typeof(ExButton),
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Reads and writes go through the bindable property store, so bindings and styles act on
        /// the same value.
        /// </summary>
        public string CTA
        {
            get { return (string)GetValue(CTAProperty); }
            set { SetValue(CTAProperty, value); }
        }
    }
}
