using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Caching;
using SOLRANEX.Core.Services.Support;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.Pages;
using SOLRANEX.Forms.Services.Sound;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Services.Mobile;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.ViewModels.NotificationViewModels;
using SOLRANEX.App.Shared.Views.NotificationViews;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared
{
    /// <summary>
    /// The application: a navigation page over MainPage, the background music and the session
    /// warning and end popups.
    /// </summary>
    public class App : SOLRANEXApplication
    {
        /// <summary>
        /// The looping background track, an asset of the app.
        /// </summary>
        public const string BackgroundMusicFile = "background_music.mp3";

        public App()
        {
            Instance = this;
            MainPage = new ExNavigationPage(new MainPage() { BindingContext = new RootPageViewModel() });

            var userService = Resolver.Resolve<IUserService>();
            if (userService != null)
            {
                userService.AuthenticationChanged += (sender, e) =>
                {
                    if (e.Authenticated)
                    {
                        IsExpired = false;
                    }
                };
            }
            var sessionService = Resolver.Resolve<ISessionService>();
            if (sessionService != null)
            {
                sessionService.SessionWarning += (sender, secondsLeft) => Device.BeginInvokeOnMainThread(async () =>
                    await PopupNavigation.Instance.PushAsync(new SessionWarningNotificationView(new SessionWarningNotificationViewModel(secondsLeft))));
                sessionService.SessionEnded += (sender, e) =>
                {
                    IsExpired = true;
                    Device.BeginInvokeOnMainThread(async () =>
                        await PopupNavigation.Instance.PushAsync(new SessionEndNotificationView(new SessionEndNotificationViewModel())));
                };
            }
        }

        public static App Instance { get; private set; }

        /// <summary>
        /// True once the portal refused to keep the session alive; a new login clears it.
        /// </summary>
        public bool IsExpired { get; set; }

        public event EventHandler OnSleepEvent;
        public event EventHandler OnResumeEvent;

        protected override void OnStart()
        {
            Resolver.Resolve<IMobileService>()?.OnStart();
        }

        protected override void OnSleep()
        {
            var mobileService = Resolver.Resolve<IMobileService>();
            mobileService?.OnSleep();
            mobileService?.Sync();
            OnSleepEvent?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResume()
        {
            Resolver.Resolve<IMobileService>()?.OnResume();
            OnResumeEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Plays the looping background track, resuming it where it was paused, or pauses it.
        /// </summary>
        public async void SetBackgroundMusic(bool isOn)
        {
            var sound = Resolver.Resolve<ISoundService>();
            if (sound == null)
            {
                return;
            }
            if (!isOn)
            {
                sound.Pause();
            }
            else if (sound.CurrentFile == null)
            {
                await sound.PlayAsync(BackgroundMusicFile, isLooping: true);
            }
            else if (!sound.IsPlaying)
            {
                sound.Play();
            }
        }

        /// <summary>
        /// Applies the cached music setting, on when nothing is stored.
        /// </summary>
        public void ToggleBackgroundMusic()
        {
            SetBackgroundMusic(Resolver.Resolve<ICachingService>().Get<bool>("MusicToggle", true));
        }

        /// <summary>
        /// Takes the code entry page off the stack and pushes the login page; under a menu page that is
        /// logging out, which pops itself, the login page goes in below it.
        /// </summary>
        public async void PushLoginPageAndPopEntriesPage()
        {
            var navigation = MainPage.Navigation;
            foreach (var page in navigation.NavigationStack.OfType<EnterCodesPage>().ToList())
            {
                navigation.RemovePage(page);
            }
            var top = navigation.NavigationStack.LastOrDefault();
            if (top is MenuPage && top.BindingContext is MenuViewModel { IsBusy: true })
            {
                navigation.InsertPageBefore(new LoginPage(), top);
            }
            else if (!(top is LoginPage))
            {
                await navigation.PushAsync(new LoginPage(), false);
            }
        }
    }
}
