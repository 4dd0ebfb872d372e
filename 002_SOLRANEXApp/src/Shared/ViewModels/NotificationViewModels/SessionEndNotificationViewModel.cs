/*
 * Handles the session-ended popup: an "Ok" parameter closes the top popup, and any other value, or
 * a non-string, is ignored.
 */
using System;

using Rg.Plugins.Popup.Services;

using SOLRANEX.App.Shared.Pages;


namespace SOLRANEX.App.Shared.ViewModels.NotificationViewModels
{
    public class SessionEndNotificationViewModel : NotificationViewModel
    {
        public override void ExecuteCommand(object obj)
        {
            if (!(obj is string)) { return; }

            var data = obj as string;
            this.Command.ChangeCanExecute();
            switch (data)
            {
                case "Ok":
                    this.OnSessionEnd();
                    break;

            }
            this.Command.ChangeCanExecute();
        }

        /// <summary>
        /// This is async void, so ExecuteCommand returns before the popup has closed.
        /// </summary>
        private async void OnSessionEnd()
        {
            await PopupNavigation.Instance.PopAsync(animate: true);
        }
    }
}
