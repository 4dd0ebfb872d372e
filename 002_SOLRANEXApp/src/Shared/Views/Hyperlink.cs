/*
 * Turns a label into a tappable link. The constructor colours and underlines the text, then
 * attaches a tap recognizer with its own command. That command looks up the bindable Command and
 * CommandParameter only when the tap happens, so either one can be set or rebound after
 * construction.
 */
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// Underlined link text. A tap runs Command with CommandParameter when it can execute.
    /// </summary>
    public class Hyperlink : Label
    {
        #region BindableProperties
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(Command), typeof(Hyperlink), default(Command));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(Hyperlink), default(object));
        #endregion

        public Hyperlink()
        {
            TextColor = AppConfig.ColorBlue;
            TextDecorations = TextDecorations.Underline;
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Both are read again on each tap; with no Command bound, or one that refuses
                    // the parameter, the tap does nothing.
                    if (Command != null && Command.CanExecute(CommandParameter))
                    {
                        Command.Execute(CommandParameter);
                    }
                })
            });
        }

        #region Properties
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
        #endregion
    }
}
