/*
 * A list cell that holds two buttons side by side in a padded horizontal stack. Each button has
 * its own text and command, but both share one text colour and one background colour. Every
 * bindable property registers the same change callback, UpdateButton, which copies all six values
 * onto both buttons, so changing any single property refreshes the whole cell.
 */
namespace SOLRANEX.Forms.Templates.Views
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;

    public class ButtonCell : ViewCell
    {
        /// <summary>
        /// Registered under the name "MyCommand", the name of the CLR property rather than of this
        /// field, so bindings must use that name.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("MyCommand", typeof(Command), typeof(ButtonCell), null, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((ButtonCell) bindableObject).UpdateButton(), null, null, null);
        public static readonly BindableProperty Command2Property = BindableProperty.Create("MyCommand2", typeof(Command), typeof(ButtonCell), null, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((ButtonCell) bindableObject).UpdateButton(), null, null, null);
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(ButtonCell), null, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((ButtonCell) bindableObject).UpdateButton(), null, null, null);
        public static readonly BindableProperty Text2Property = BindableProperty.Create("Text2", typeof(string), typeof(ButtonCell), null, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((ButtonCell) bindableObject).UpdateButton(), null, null, null);
        /// <summary>
        /// The text colour and the button background both default to Color.Blue.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(ButtonCell), Color.Blue, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((ButtonCell) bindableObject).UpdateButton(), null, null, null);
        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColor", typeof(Color), typeof(ButtonCell), Color.Blue, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) => ((ButtonCell) bindableObject).UpdateButton(), null, null, null);
        private readonly Xamarin.Forms.Button MyButton;
        private readonly Xamarin.Forms.Button MyButton2;

        public ButtonCell()
        {
            // These read the bindable defaults at construction: null text and blue colours.
            // Commands are not assigned here; they reach the buttons only through UpdateButton.
            this.MyButton = new Xamarin.Forms.Button { HorizontalOptions = LayoutOptions.CenterAndExpand, Text = this.Text, BackgroundColor = this.ButtonBackgroundColor, TextColor = this.TextColor };
            this.MyButton2 = new Xamarin.Forms.Button { HorizontalOptions = LayoutOptions.CenterAndExpand, Text = this.Text2, BackgroundColor = this.ButtonBackgroundColor, TextColor = this.TextColor };
            // The padding is 15 on the left and right and 2 on the top and bottom.
            StackLayout widget = new StackLayout {
                Padding = new Thickness(15.0, 2.0, 15.0, 2.0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            widget.Children.Add(this.MyButton);
            widget.Children.Add(this.MyButton2);
            base.View = widget;
        }

        /// <summary>
        /// Each callback ignores its old and new values and calls this method, so every button
        /// setting is reassigned, not just the one that changed.
        /// </summary>
        private void UpdateButton()
        {
            this.MyButton.Text = this.Text;
            this.MyButton2.Text = this.Text2;
            this.MyButton.Command = this.MyCommand;
            this.MyButton2.Command = this.MyCommand2;
            // The chained assignments give both buttons the same colours; there is no colour for
            // one button alone.
            this.MyButton.TextColor = this.MyButton2.TextColor = this.TextColor;
            this.MyButton.BackgroundColor = this.MyButton2.BackgroundColor = this.ButtonBackgroundColor;
        }

        /// <summary>
        /// Setting this repaints both buttons through the change callback.
        /// </summary>
        public Color ButtonBackgroundColor
        {
            get => 
                ((Color) base.GetValue(ButtonBackgroundColorProperty));
            set => 
                base.SetValue(ButtonBackgroundColorProperty, value);
        }

        /// <summary>
        /// Typed as Command, not ICommand, to match the declared type of the bindable property.
        /// </summary>
        public Command MyCommand
        {
            get => 
                ((Command) base.GetValue(CommandProperty));
            set => 
                base.SetValue(CommandProperty, value);
        }

        public Command MyCommand2
        {
            get => 
                ((Command) base.GetValue(Command2Property));
            set => 
                base.SetValue(Command2Property, value);
        }

        public string Text
        {
            get => 
                ((string) base.GetValue(TextProperty));
            set => 
                base.SetValue(TextProperty, value);
        }

        public string Text2
        {
            get => 
                ((string) base.GetValue(Text2Property));
            set => 
                base.SetValue(Text2Property, value);
        }

        public Color TextColor
        {
            get => 
                ((Color) base.GetValue(TextColorProperty));
            set => 
                base.SetValue(TextColorProperty, value);
        }
    }
}
