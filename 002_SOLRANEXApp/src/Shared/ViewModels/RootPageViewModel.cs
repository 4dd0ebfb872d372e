/*
 * Drives the root screen and its menu. It builds the menu items, loads banner ads and a list of
 * linked apps, routes each menu tap to a page, an external link or a logout, and keeps the music
 * and sound-effect buttons in step with cached settings. The greeting and the signed-in-only menu
 * entries follow IsAuthenticated, both at construction and in OnAuthenticationChanged. Each action
 * command disables itself through a busy flag and ChangeCanExecute while it runs. The ad fields
 * are static, so ads loaded by one instance are seen by later instances and are not fetched again.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;


using Xamarin.Forms;
using Xamarin.Essentials;


using SOLRANEX.Core;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Core.Services.Utilities;
using SOLRANEX.Core.Collections;
using SOLRANEX.Core.Services.Caching;

using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using SOLRANEX.Forms.MVVM;

using Microsoft.AppCenter.Analytics;

using SOLRANEX.App.Shared.Services;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.App.Shared.Data;

namespace SOLRANEX.App.Shared.ViewModels
{
    public class RootPageViewModel : AuthenticatedViewModel, INavigationAware
    {
        /// <summary>
        /// Builds the fixed menu before checking authentication, so History and Logout always come
        /// after the six fixed items. Target tells _ExecuteMenuCommand how to read Data: a content
        /// path for "remote", a page key for "page", a command word for "auth".
        /// </summary>
        public RootPageViewModel()
            : base()
        {

            // The two signed-in-only entries are kept in fields so that OnAuthenticationChanged
            // can add and remove the same instances later.
            _HistoryItem = new MasterItem() { Data = "history", IconSource = "btn_account_history.png", Target = "page", Text = "Account History" };
            _LogoutItem = new MasterItem() { Data = "logout", IconSource = "btn_logout.png", Target = "auth", Text = "Logout" };
            MenuItems = new ObservableCollection<MasterItem>()
            {
                new MasterItem() { Data="mcontent.html?a=how_to_play_1&p=1", IconSource = "btn_how_to_play.png", Target = "remote", Text = "How To Play" },
                new MasterItem() { Data="mcontent.html?a=rules_1&p=1", IconSource = "btn_rules.png", Target = "remote", Text = "Rules" },
                new MasterItem() { Data="mcontent.html?a=prizes_1&p=1", IconSource = "btn_prize_table.png", Target = "remote", Text = "Prize Table" },
                new MasterItem() { Data="mcontent.html?a=faq_1&p=1", IconSource = "btn_faq.png", Target = "remote", Text = "FAQ's" },
                new MasterItem() { Data="feedback", IconSource = "btn_feedback.png", Target = "page", Text = "Feedback" },
                new MasterItem() { Data="mcontent.html?a=terms_of_use&p=1", IconSource = "btn_terms_conditions.png", Target = "remote", Text = "Terms and Conditions" },
            };

            // Mirrors the authenticated branch of OnAuthenticationChanged.
            if(this.IsAuthenticated)
            {
                this.Name = $"Hello {this.User.Profile["first"]}!";
                this.MenuItems.Add(this._HistoryItem);
                this.MenuItems.Add(this._LogoutItem);
            }
        }



        #region Command Methods
        /// <summary>
        /// canExecute reads the shared IsBusy flag, so while a menu command runs an ad tap is also
        /// refused once CanExecute is re-evaluated.
        /// </summary>
        public Command _AdClickCommand = null;
        public Command AdClickCommand
        {
            get
            {
                if (this._AdClickCommand == null)
                {
                    this._AdClickCommand = new Command(
                            execute: async (obj) => await this._ExecuteAdClick(obj),
                            canExecute: (obj) => this.IsBusy == false
                    );
                }
                return this._AdClickCommand;
            }
        }
        #endregion


        /// <summary>
        /// Static backing field: the banner ad is shared by all instances, and a non-null value
        /// keeps LoadAdCommand disabled.
        /// </summary>
        private static AdInfo _AdInfo = null;
        public AdInfo AdInfo
        {
            get => RootPageViewModel._AdInfo;
            set => this.SetProperty(ref RootPageViewModel._AdInfo, value);
        }

        /// <summary>
        /// Holds the ad from the "General" slot, loaded by _ExecuteLoadAd; it is static like
        /// _AdInfo.
        /// </summary>
        private static AdInfo _BuyAdInfo = null;
        public AdInfo BuyAdInfo
        {
            get => RootPageViewModel._BuyAdInfo;
            set => this.SetProperty(ref RootPageViewModel._BuyAdInfo, value);
        }

        private bool _IsAdLoading = false;
        public bool IsAdLoading
        {
            get { return _IsAdLoading; }
            set { this.SetProperty(ref _IsAdLoading, value); }
        }

        /// <summary>
        /// The music state is read from the button's image name rather than stored separately, so
        /// MusicImageSource alone records it between the cache and the UI.
        /// </summary>
        private bool IsMusicToggled => this.MusicImageSource == "btn_music_on.png";
        private bool _IsBuyPresented = false;
        public bool IsBuyPresented
        {
            get { return _IsBuyPresented; }
            set { this.SetProperty(ref _IsBuyPresented, value); }
        }
        private bool _IsPresented = false;
        public bool IsPresented 
        { 
            get { return _IsPresented; } 
            set { this.SetProperty(ref _IsPresented, value); }
        }

        private bool _IsSoundBusy = false;
        public bool IsSoundBusy
        {
            get { return _IsSoundBusy; }
            set { this.SetProperty(ref _IsSoundBusy, value); }
        }

        /// <summary>
        /// Derived from the image name in the same way as IsMusicToggled.
        /// </summary>
        private bool IsSfxToggled => this.SfxImageSource == "btn_sfx_on.png";
        /// <summary>
        /// Runs only while no load is in progress and no banner ad is held yet. Once a banner ad
        /// has been fetched, later navigations skip the load.
        /// </summary>
        private Command _LoadAdCommand = null;
        public Command LoadAdCommand
        {
            get
            {
                if (this._LoadAdCommand == null)
                {
                    this._LoadAdCommand = new Command(
                            execute: async (obj) => await this._ExecuteLoadAd(obj),
                            canExecute: (obj) => IsAdLoading == false && AdInfo == null
                    );
                }
                return this._LoadAdCommand;
            }
        }

        /// <summary>
        /// Enabled only while _Apps is empty. After a non-empty result the list is not fetched
        /// again, but a null or empty result leaves the command enabled for another try.
        /// </summary>
        private Command _LoadAppsCommand = null;
        public Command LoadAppsCommand
        {
            get
            {
                if (this._LoadAppsCommand == null)
                {
                    this._LoadAppsCommand = new Command(
                            execute: async () => await this._ExecuteLoadApps(),
                            canExecute: () => this._Apps.Count == 0
                    );
                }
                return this._LoadAppsCommand;
            }
        }

        /// <summary>
        /// Every menu tap goes through this command. It is refused while IsBusy is true, which
        /// _ExecuteMenuCommand keeps set for its whole run, including awaited page pushes.
        /// </summary>
        private Command<MasterItem> _MenuCommand = null;
        public Command<MasterItem> MenuCommand
        {
            get
            {
                if (this._MenuCommand == null)
                {
                    this._MenuCommand = new Command<MasterItem>(
                            execute: async (obj) => await this._ExecuteMenuCommand(obj),
                            canExecute: (obj) => this.IsBusy == false
                    );
                }
                return this._MenuCommand;
            }
        }

        private MasterItem _HistoryItem = null;
        private MasterItem _LogoutItem = null;

        private  ObservableCollection<MasterItem> _MenuItems = null;
        public ObservableCollection<MasterItem> MenuItems
        {
            get => this._MenuItems;
            set => this.SetProperty(ref this._MenuItems, value);
        }

        /// <summary>
        /// Filled by _ExecuteLoadApps; whether it is empty is the condition for LoadAppsCommand.
        /// </summary>
        private Group<MasterItem> _Apps = new Group<MasterItem>();
        private Group<MasterItem> _Pages = null;

        private string _MusicImageSource = null;
        public string MusicImageSource
        {
            get => this._MusicImageSource;
            set => this.SetProperty(ref this._MusicImageSource, value);
        }

        private string _Name = null;
        public string Name
        {
            get => this._Name;
            set => this.SetProperty(ref this._Name, value);
        }

        private string _SfxImageSource = null;
        public string SfxImageSource
        {
            get => this._SfxImageSource;
            set => this.SetProperty(ref this._SfxImageSource, value);
        }

        /// <summary>
        /// Blocked while IsSoundBusy is set, which ExecuteToggleSoundCommand holds for the length
        /// of one toggle.
        /// </summary>
        private Command _ToggleSoundCommand = null;
        public Command ToggleSoundCommand
        {
            get
            {
                return this._ToggleSoundCommand ??
                       (this._ToggleSoundCommand = new Command(
                                   execute: (obj) => this.ExecuteToggleSoundCommand(obj),
                                   canExecute: (obj) => !IsSoundBusy));

            }
        }




        /// <summary>
        /// Starts opening the ad's URL without awaiting it, records the click, then waits 500 ms
        /// before clearing IsBusy, so repeated taps within that time are refused. If obj is not an
        /// AdInfo, ad is null and the first member access throws; the catch logs it and the busy
        /// flag is still cleared.
        /// </summary>
        private async Task _ExecuteAdClick(object obj)
        {
            this.IsBusy = true;
            this.AdClickCommand.ChangeCanExecute();
            try
            {
                AdInfo ad = obj as AdInfo;
                _ = Launcher.TryOpenAsync(ad.Url);

                var properties = new Dictionary<string, string>
                {
                    {"Ad Name", ad.Name },
                    {"Page", "Main Page" }

                };

                SOLRANEXApplication.TrackEvent("Banner Ad Click", properties);
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                SOLRANEXApplication.LogException(ex, "HomeViewModel.cs - ExecuteAdClick");
            }
            this.IsBusy = false;
            this.AdClickCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Fetches the "AppBanner" ad into AdInfo and then the "General" ad into BuyAdInfo, one
        /// after the other. A null result keeps the existing value and only writes a debug line.
        /// IsAdLoading covers both calls, so LoadAdCommand cannot start a second fetch in the
        /// meantime.
        /// </summary>
        private async Task _ExecuteLoadAd(object obj)
        {

            this.IsAdLoading = true;
            this.LoadAdCommand.ChangeCanExecute();
            var service = Resolver.Resolve<IUtilitiesService>();
            var result = await service.Ad("AppBanner");
            if (result != null)
            {
                this.AdInfo = result;
            }
            else
            {
                Debug.WriteLine("An error occured loading the Advertisement in the MianPageViewModel.");
            }

            var buyadresult = await service.Ad("General");
            if (buyadresult != null)
            {
                this.BuyAdInfo = buyadresult;
            }
            else
            {
                Debug.WriteLine("An error occured loading the Advertisement in the MianPageViewModel.");
            }

            this.IsAdLoading = false;
            this.LoadAdCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Runs the base handling first, then updates the greeting and the signed-in-only entries.
        /// The null guard returns while the two items are unassigned, as they are until the
        /// constructor body runs after base(). Signing out also closes the flyout and has
        /// App.Instance show the login page.
        /// </summary>
        protected override void OnAuthenticationChanged()
        {
            base.OnAuthenticationChanged();
            if (this._HistoryItem == null || this._LogoutItem == null)
            {
                return;
            }

            if (this.IsAuthenticated)
            {

                this.Name = $"Hello {this.User.Profile["first"]}!";
                this.MenuItems.Add(this._HistoryItem);
                this.MenuItems.Add(this._LogoutItem);
            }
            else
            {
                this.Name = string.Empty;
                this.IsPresented = false;
                this.MenuItems.Remove(this._HistoryItem);
                this.MenuItems.Remove(this._LogoutItem);
                App.Instance.PushLoginPageAndPopEntriesPage();
            }
        }

        /// <summary>
        /// Sets the button images from the cached toggles. Because IsMusicToggled and IsSfxToggled
        /// are derived from these image names, this call restores the toggle state each time the
        /// view is navigated to or appears.
        /// </summary>
        private void SetAudioButtonImages()
        {
            var cachingService = Resolver.Resolve<ICachingService>();
            // When nothing is stored, the images default to "on" here, as _GetPageUrl does.
            var music = cachingService.Get<bool>("MusicToggle", true);
            var sfx = cachingService.Get<bool>("SfxToggle", true);
            this.MusicImageSource = music ? "btn_music_on.png" : "btn_music_off.png";
            this.SfxImageSource = sfx ? "btn_sfx_on.png" : "btn_sfx_off.png";
        }

        /// <summary>
        /// Asks IUtilitiesService for the "lottery" apps and turns each AppInfo into a MasterItem
        /// with Target "app" and the AppInfo itself as Data, which is what the "app" branch of
        /// _ExecuteMenuCommand expects. _Apps is cleared only when a result arrives, so a null
        /// result keeps the old list. The finally block resets IsLoading and the command state even
        /// when the call throws.
        /// </summary>
        private async Task _ExecuteLoadApps()
        {
            try
            {
                this.IsLoading = true;
                this.LoadAppsCommand.ChangeCanExecute();

                var result = await Resolver.Resolve<IUtilitiesService>().Apps("lottery");
                if (result != null)
                {
                    this._Apps.Clear();
                    foreach (AppInfo app in result.Data)
                    {
                        MasterItem item = new MasterItem() { Data = app, Target = "app", IconSource = app.ImageSource, Text = app.Name };
                        this._Apps.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                SOLRANEXApplication.LogException(ex);
            }
            finally
            {
                this.IsLoading = false;
                this.LoadAppsCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Builds the game URL with the cached toggles as 1/0 flags. For example, music on and
        /// sound effects off appends "&amp;music=1&amp;sound=0" to AppConfig.RemotePageGameURL as
        /// it stands.
        /// </summary>
        private string _GetPageUrl()
        {
            var cachingService = Resolver.Resolve<ICachingService>();
            // The defaults are on, as in SetAudioButtonImages, so the game gets what the buttons
            // show.
            string music = cachingService.Get<bool>("MusicToggle", true) ? "1" : "0";
            string sfx = cachingService.Get<bool>("SfxToggle", true) ? "1" : "0";

            return $"{AppConfig.RemotePageGameURL}&music={music}&sound={sfx}";
        }

        /// <summary>
        /// Routes a tapped MasterItem first by Target and then by Data; a value with no matching
        /// case does nothing. IsBusy is set before the switch and cleared after it, so the menu
        /// stays disabled until any awaited page push finishes.
        /// </summary>
        private async Task _ExecuteMenuCommand(MasterItem obj)
        {
            this.IsBusy = true;
            this.MenuCommand.ChangeCanExecute();
            Debug.WriteLine(obj);
            switch (obj.Target)
            {
                
                case "app":
                    if (obj.Data is AppInfo)
                    {
                        AppInfo info = obj.Data as AppInfo;
                        // The platform name is lowercased to match the keys, for example
                        // "android". Schemas are preferred over app links; an app link is used
                        // when Schemas lacks the platform's key.
                        string platform = Xamarin.Forms.Device.RuntimePlatform.ToLower();
                        if (info.Schemas != null)
                        {
                            string url = null;
                            if (info.Schemas.TryGetValue(platform, out url) || (info.AppLinks != null && info.AppLinks.TryGetValue(platform, out url)))
                            {
                                // The launch is started without being awaited.
                                _ = Xamarin.Essentials.Launcher.TryOpenAsync(url);
                            }
                        }
                        else if (info.AppLinks != null)
                        {
                            string url = null;
                            if (info.AppLinks.TryGetValue(platform, out url))
                            {
                                _ = Xamarin.Essentials.Launcher.TryOpenAsync(url);
                            }
                        }
                        else
                        {
                            _ = Xamarin.Essentials.Launcher.TryOpenAsync("");
                        }

                        // The "Opened App" event is recorded whether or not a URL was found and
                        // opened.
                        var gVal1 = "Opened App";
                        var gDics1 = new Dictionary<string, string>
                                  {
                                      {"App",info.Name },
                                  };
                        SOLRANEXApplication.TrackEvent(gVal1, gDics1);
                    }

                    break;
                case "auth":
                    // Logout happens only when Data is "logout" and the session has not expired;
                    // otherwise the tap does nothing. The confirmation alert is posted to the main
                    // thread after UnAuthenticate returns.
                    if (obj.Data is string && (obj.Data as string) == "logout" && !App.Instance.IsExpired)
                    {
                        SOLRANEXApplication.TrackEvent("Logout");
                        Resolver.Resolve<IUserService>().UnAuthenticate(promptLogin: true);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Logout", "You have been logged out.", "Ok");
                        });
                    }
                    break;
                case "buy_online":
                    // Only "hide" is handled for this Target; it closes the buy panel by clearing
                    // IsBuyPresented.
                    if (obj.Data is string && (obj.Data as string) == "hide")
                    {
                        this.IsBuyPresented = false;
                    }
                    break;
                case "main":
                    if (obj.Data is string)
                    {
                        switch (obj.Data as string)
                        {
                            case "buy_online":
                                SOLRANEXApplication.PageView("Buy Online");
                                await this.Navigation.PushAsync(new BuyOnlinePage(), animated: true);
                                break;
                            case "play_for_prizes":
                                SOLRANEXApplication.TrackEvent("PLAY_FOR_PRIZES");
                                // Signed-in users go straight to code entry. The break inside the
                                // if skips the login push below, so guests land on LoginPage
                                // instead.
                                if (IsAuthenticated)
                                {
                                    SOLRANEXApplication.TrackEvent("ENTER_TICKET_CODES");
                                    SOLRANEXApplication.PageView("Enter Codes");
                                    await Navigation.PushAsync(new EnterCodesPage(), animated: true);
                                    break;
                                }

                                SOLRANEXApplication.PageView("Login");
                                await this.Navigation.PushAsync(new LoginPage(), animated: true);
                                break;
                            case "try_it":
                                SOLRANEXApplication.TrackEvent("PLAY_FOR_FUN");
                                SOLRANEXApplication.TrackEvent("FunGame", new Dictionary<string, string>{ { "Page", "HomePage" } });

                                // The game page gets its URL from _GetPageUrl, so it starts with
                                // the music and sound settings the buttons show.
                                GameViewModel vm = new GameViewModel(0) { Source = this._GetPageUrl() };
                                GamePage page = new GamePage() { BindingContext = vm };
                                await this.Navigation.PushAsync(page, animated: true);
                                break;
                        }
                    }
                    break;
                case "master":
                    if (obj.Data is string)
                    {
                        switch (obj.Data as string)
                        {
                            // "hide" closes the flyout through IsPresented, while "show" pushes a
                            // separate MenuPage rather than opening the flyout.
                            case "hide":
                                this.IsPresented = false;
                                break;
                            case "show":
                                await this.Navigation.PushAsync(new MenuPage(), animated: true);
                                break;
                        }
                    }
                    break;
                case "page":
                    if (obj.Data is string)
                    {
                        switch (obj.Data as string)
                        {
                            case "history":
                                SOLRANEXApplication.PageView("Account History");
                                SOLRANEXApplication.TrackEvent("ACCOUNT_HISTORY");
                                // Account History is reported three ways: as a page view, as a
                                // named event and as an App Center Analytics event.
                                Analytics.TrackEvent("Page View", new Dictionary<string, string>
                                                   {
                                                       {"Page", "Account History"},
                                                   });
                                await Navigation.PushAsync(new AccountHistoryPage(), animated: true);
                                break;
                            case "feedback":
                                SOLRANEXApplication.PageView("Feedback");
                                await this.Navigation.PushAsync(new FeedbackPage(), animated: true);
                                break;
                        }
                    }
                    break;
                case "remote":
                    // Data is handed on as the relative content path, for example
                    // "mcontent.html?a=rules_1&p=1", together with the item's Text.
                    if (obj.Data is string)
                    {
                        SOLRANEXApplication.TrackEvent(
                            "ContentPage", new Dictionary<string, string>
                            {
                                {"Page", "MenuPage"} ,
                                {"Pagename", obj.Text}
                            }
                        );
                        var p = new RemoteContentPage(obj.Text, obj.Data as string);
                        await this.Navigation.PushAsync(p, animated: true);
                    }
                    break;
            }
            this.IsBusy = false;
            this.MenuCommand.ChangeCanExecute();
        }



        public void OnNavigatingFrom(Page nextView)
        {
            Debug.WriteLine("FROM");
        }

        /// <summary>
        /// Refreshes the audio images, then starts the ad load only when LoadAdCommand allows it,
        /// that is, while no load runs and no banner ad is held.
        /// </summary>
        public void OnNavigatingTo(Page previousView)
        {
            this.SetAudioButtonImages();
            if (this.LoadAdCommand != null && this.LoadAdCommand.CanExecute(null))
            {
                this.LoadAdCommand.Execute(null);
            }
        }

        /// <summary>
        /// Refreshes the audio images on each appearance as well, so they follow the cache whenever
        /// the view shows.
        /// </summary>
        public override void OnViewAppearing()
        {
            this.SetAudioButtonImages();
        }

        /// <summary>
        /// Flips the toggle named by obj. The image is switched first, then the new state is read
        /// back from the image name, stored in the cache and reported. For example, with music on,
        /// "Music" sets btn_music_off.png, IsMusicToggled becomes false, MusicToggle is cached as
        /// false and the event says "Off". A null obj returns before the busy flag is touched, a
        /// non-string does nothing, and any other string throws NotImplementedException.
        /// </summary>
        private void ExecuteToggleSoundCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }

            this.IsSoundBusy = true;
            this.ToggleSoundCommand.ChangeCanExecute();
            if (obj is string)
            {
                var caching = Resolver.Resolve<ICachingService>();


                switch (obj as string)
                {
                    case "Music":
                        this.MusicImageSource = this.IsMusicToggled ? "btn_music_off.png" : "btn_music_on.png";
                        caching.Set<bool>("MusicToggle", this.IsMusicToggled);
                        // Background music is switched through App.Instance after the cache is
                        // written; sound effects have no such call here.
                        App.Instance.ToggleBackgroundMusic();
                        SOLRANEXApplication.TrackEvent("Toggle Music", new Dictionary<string, string> { { "Toggled", this.IsMusicToggled ? "On" : "Off" } });
                        break;
                    case "Sfx":
                        this.SfxImageSource = this.IsSfxToggled ? "btn_sfx_off.png" : "btn_sfx_on.png";
                        caching.Set<bool>("SfxToggle", this.IsSfxToggled);
                        SOLRANEXApplication.TrackEvent("Toggle Sfx", new Dictionary<string, string> { { "Toggled", this.IsSfxToggled ? "On" : "Off" } });
                        break;
                    default:
                        throw new NotImplementedException($"Toggle Sound for {(obj as string)} has not been implemented");
                }

            }
            this.IsSoundBusy = false;
            this.ToggleSoundCommand.ChangeCanExecute();
        }
    }
}
