/*
 * Base for popup view models. On first access it creates one Command that forwards its parameter
 * to the subclass's ExecuteCommand, with no canExecute condition, so the command is always
 * enabled.
 */
using Xamarin.Forms;

using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;

namespace SOLRANEX.App.Shared.ViewModels.NotificationViewModels
{
    public abstract class NotificationViewModel : ViewModel
    {
        public abstract void ExecuteCommand(object obj);

        private Xamarin.Forms.Command _Command = null;
        public Xamarin.Forms.Command Command
        {
            get
            {
                if (this._Command == null)
                {
                    this._Command = new Xamarin.Forms.Command(
                         execute: async (obj) => this.ExecuteCommand(obj)
                    );
                }
                return this._Command;
            }
        }
    }
}
