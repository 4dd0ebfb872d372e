using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.User;

namespace SOLRANEX.Forms.MVVM.ViewModels
{
    /// <summary>
    /// View model that follows the IUserService's sign-in state. The state at construction is read
    /// without a change call; each later sign-in or sign-out updates IsAuthenticated and User and
    /// then calls OnAuthenticationChanged.
    /// </summary>
    public class AuthenticatedViewModel : ViewModel
    {
        private bool _IsAuthenticated;
        private User _User;

        public AuthenticatedViewModel()
        {
            var userService = Resolver.Resolve<IUserService>();
            if (userService != null)
            {
                _IsAuthenticated = userService.Authenticated;
                _User = userService.CurrentUser;
                userService.AuthenticationChanged += (sender, e) =>
                {
                    IsAuthenticated = userService.Authenticated;
                    User = userService.CurrentUser;
                    OnAuthenticationChanged();
                };
            }
        }

        public bool IsAuthenticated
        {
            get { return _IsAuthenticated; }
            private set { SetProperty(ref _IsAuthenticated, value); }
        }

        /// <summary>
        /// The signed-in player, or null.
        /// </summary>
        public User User
        {
            get { return _User; }
            private set { SetProperty(ref _User, value); }
        }

        /// <summary>
        /// Called after a sign-in or sign-out.
        /// </summary>
        protected virtual void OnAuthenticationChanged()
        {
        }
    }
}
