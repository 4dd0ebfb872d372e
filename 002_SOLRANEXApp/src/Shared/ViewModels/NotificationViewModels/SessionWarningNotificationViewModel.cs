/*
 * Backs the session-warning popup, which closes itself after the given number of seconds or when
 * the user taps Ok. Either way, the top popup is removed and the session service is asked to keep
 * the session alive.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Services;

using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Support;

using SOLRANEX.App.Shared.Views.NotificationViews;
using SOLRANEX.App.Shared.Pages;


namespace SOLRANEX.App.Shared.ViewModels.NotificationViewModels
{
    public class SessionWarningNotificationViewModel : NotificationViewModel
    {
        CancellationTokenSource cancelWaitingSource;
        public SessionWarningNotificationViewModel(double lifeTime)
        {
            cancelWaitingSource = new CancellationTokenSource();
            this.LifeTimeInitialize(lifeTime);
        }

        private async void LifeTimeInitialize(double lifeTime)
        {
            // The empty ContinueWith absorbs the cancellation, so an Ok tap (which cancels the
            // token) and the timeout both go on to the same pop and keep-alive.
            await Task.Delay(TimeSpan.FromSeconds(lifeTime), cancelWaitingSource.Token)
            .ContinueWith((task) =>
            {
            });

            await OnApiResponseRecievedInvoke();
        }
        async Task OnApiResponseRecievedInvoke()
        {
            // The pop is skipped when no popup is open.
            var popupStack = PopupNavigation.Instance.PopupStack;
            if (popupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(animate: true);
            }
            await Resolver.Resolve<ISessionService>()?.KeepAlive();
        }

        public override void ExecuteCommand(object obj)
        {
            if (!(obj is string)) { return; }
            var data = obj as string;
            this.Command.ChangeCanExecute();
            switch (data)
            {
                case "Ok":
                    OnSessionContinue();
                    break;

            }
            this.Command.ChangeCanExecute();
        }

        private void OnSessionContinue()
        {
            this.cancelWaitingSource.Cancel();
        }
    }
}
