/*
 * Adds a bindable command and parameter to Image. A single tap recognizer, added in the
 * constructor, runs the command with the parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls
{
    /// <summary>
    /// Image that runs Command with CommandParameter when tapped.
    /// </summary>
    public class ExImage : Image
    {
        /// <summary>
        /// One-way binding, so the image never writes the command back to its binding source.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
                nameof(Command),
                typeof(ICommand),
                typeof(ExImage),
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
                nameof(CommandParameter),
                typeof(object),
                typeof(ExImage),
                defaultBindingMode: BindingMode.OneWay);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ExImage()
        {
            // The recognizer reads Command and CommandParameter at tap time, so later bindings apply.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // A tap does nothing while Command is null or refuses the parameter. The same
                    // CommandParameter value is passed to both CanExecute and Execute.
                    if (Command != null && Command.CanExecute(CommandParameter))
                        Command.Execute(CommandParameter);
                })
            });
        }
    }
}
