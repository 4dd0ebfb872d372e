using SOLRANEX.App.Shared.ViewModels.NotificationViewModels;

namespace SOLRANEX.App.Shared.Views.NotificationViews
{
    /// <summary>
    /// Tells a signed-in player the session is about to end; Ok (or the view model's timeout)
    /// closes it and keeps the session alive.
    /// </summary>
    public class SessionWarningNotificationView : NotificationView
    {
        public SessionWarningNotificationView(SessionWarningNotificationViewModel viewModel)
            : base("Session Expiring", "Your session is about to expire. Press OK to stay signed in.", viewModel)
        {
        }
    }
}
