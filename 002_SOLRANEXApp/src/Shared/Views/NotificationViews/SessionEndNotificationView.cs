using SOLRANEX.App.Shared.ViewModels.NotificationViewModels;

namespace SOLRANEX.App.Shared.Views.NotificationViews
{
    /// <summary>
    /// Tells the player the session has ended and they have been signed out; Ok closes it.
    /// </summary>
    public class SessionEndNotificationView : NotificationView
    {
        public SessionEndNotificationView(SessionEndNotificationViewModel viewModel)
            : base("Session Ended", "Your session has ended. Please sign in again.", viewModel)
        {
        }
    }
}
