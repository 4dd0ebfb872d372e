/*
 * A Xamarin.Forms trigger action that, each time its button fires it, flips its own HideIcon flag,
 * relabels the button to match, and toggles HidePassword on the button's LoginViewModel.
 */
using System.ComponentModel;
using SOLRANEX.App.Shared.ViewModels;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    public class ShowPasswordTriggerAction
        : TriggerAction<Button>, INotifyPropertyChanged
    {
        private bool _hideIcon;
        public bool HideIcon
        {
            get => _hideIcon;
            set
            {
                // Skips the event when the value is unchanged, so listeners hear only real
                // changes.
                if (_hideIcon == value) return;
                _hideIcon = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HideIcon)));
            }
        }

        protected override void Invoke(Button sender)
        {
            HideIcon = !HideIcon;
            sender.Text = HideIcon ? "HIDE" : "SHOW";
            var vm = sender.BindingContext as LoginViewModel;
            vm.HidePassword = !vm.HidePassword;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
