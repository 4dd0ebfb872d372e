/*
 * Builds a page header that centres a full-width title across the bar, with a 40-unit image button
 * over one edge, so the title stays centred whichever side the button is on. The button's Command
 * and CommandParameter are bound to this view's bindable properties. Title, BtnText and Alignment
 * write straight to the inner controls and cannot be bound.
 */
using SOLRANEX.Forms.Controls;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// A page's header: a centred title and an image button that runs Command with
    /// CommandParameter. Alignment puts the button at the start (back) or the end (close).
    /// </summary>
    public class TopBar : ContentView
    {
        #region BindableProperties
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(Command), typeof(TopBar), default(Command));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(TopBar), default(object));
        #endregion

        #region Fields
        private ExImage _Button;
        private Label _Title;
        #endregion

        public TopBar()
        {
            _Title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Tahoma",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = AppConfig.TextColor,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The button starts on the left; Alignment moves it by swapping these
            // HorizontalOptions.
            _Button = new ExImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // The source is this view, so these bindings follow the Command and CommandParameter
            // set on the bar, not the button's own binding context.
            _Button.SetBinding(ExImage.CommandProperty, new Binding(nameof(Command), source: this));
            _Button.SetBinding(ExImage.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));

            // Both share the one cell: the title spans the bar and the button sits on one side.
            Content = new Grid { Children = { _Title, _Button } };
        }

        #region Properties
        public TextAlignment Alignment
        {
            // Only End maps to the end. Any other value, for example Center, puts the button at
            // the start, and it reads back as Start.
            get { return _Button.HorizontalOptions.Alignment == LayoutAlignment.End ? TextAlignment.End : TextAlignment.Start; }
            set { _Button.HorizontalOptions = value == TextAlignment.End ? LayoutOptions.End : LayoutOptions.Start; }
        }

        /// <summary>
        /// Image name of the button, e.g. AppConfig.BackButtonText.
        /// </summary>
        public string BtnText
        {
            // Setting a string goes through ImageSource's implicit conversion. The getter returns
            // the file name only when that conversion produced a FileImageSource, and null
            // otherwise, for example for a web address.
            get { return (_Button.Source as FileImageSource)?.File; }
            set { _Button.Source = value; }
        }

        public Command Command
        {
            get { return (Command)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string Title
        {
            get { return _Title.Text; }
            set { _Title.Text = value; }
        }
        #endregion
    }
}
