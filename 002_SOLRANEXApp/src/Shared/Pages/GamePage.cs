/*
 * Hosts a web view that shows the game, with a loading overlay drawn on top of it while the bound
 * IsLoading is true. The web view's requester, commands and Source all come from bindings to the
 * page's binding context. The system back button is handed to the bound BackCommand. The page
 * subscribes to app-wide sleep and resume events in its constructor, and those events replay its
 * disappear and appear steps only while it is the top page. When the page loses its parent, it
 * removes those subscriptions.
 */
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.MVVM.Pages;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    public class GamePage : ExPage
    {
        #region BindableProperties
        /// <summary>
        /// The default is null, so until a command is bound the back button does nothing except get
        /// consumed.
        /// </summary>
        public static readonly BindableProperty BackCommandProperty = BindableProperty.Create(
            propertyName: "BackCommand",
            returnType: typeof(Command),
            declaringType: typeof(GamePage),
            defaultValue: default(Command));

        public Xamarin.Forms.Command BackCommand
        {
            get { return (Xamarin.Forms.Command)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }
        #endregion

        #region View

        private GameLoadingView _GameLoadingView;
        private Grid _Layout;
        private ExWebView _WebView = null;
        /// <summary>
        /// The handler delegates are kept in fields so that OnParentSet can unsubscribe the exact
        /// same instances.
        /// </summary>
        private EventHandler _OnSleep;
        private EventHandler _OnResume;

        #endregion

        #region Constructors
        public GamePage()
        {

            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = AppConfig.BackgroundColor;
            BackgroundImageSource = "game_base_background.png";

            // BackCommand is taken from the view model; the system back button runs it below.
            this.SetBinding(BackCommandProperty, new Binding("BackCommand"));

            _WebView = new ExWebView();
            // These bind the web view's eval requester, navigated and received-message commands
            // and Source to view-model properties of the given names; the nameof expressions yield
            // the plain paths "NavigatedCommand" and "Source".
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.EvalRequesterProperty, "GameRequester");
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.NavigatedCommandProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.NavigatedCommand));
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.RecievedCommandProperty, "RecievedCommand");
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.SourceProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.Source));

            _GameLoadingView = new GameLoadingView();
            // The overlay is visible exactly while the context's IsLoading is true.
            _GameLoadingView.SetBinding(VisualElement.IsVisibleProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.IsLoading), BindingMode.Default);

            // With no row or column definitions, both children share one cell, and the loading
            // view, added second, is drawn over the web view.
            _Layout = new Grid()
            {
                Children =
                {
                    _WebView,
                    _GameLoadingView
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Content = _Layout;


            // App sleep and resume replay the disappear and appear lifecycle, so hardware
            // acceleration is set again on return. These handlers act only while this page is the
            // one shown, and are removed when the page leaves the navigation stack.
            App.Instance.OnSleepEvent += _OnSleep = (object sender, EventArgs e) =>
            {
                // LastOrDefault gives the top of the navigation stack, so when another page is
                // pushed above this one, app sleep is ignored here.
                if (App.Instance.MainPage.Navigation.NavigationStack.LastOrDefault() == this)
                    OnDisappearing();
            };
            App.Instance.OnResumeEvent += _OnResume = (object sender, EventArgs e) =>
            {
                if (App.Instance.MainPage.Navigation.NavigationStack.LastOrDefault() == this)
                    OnAppearing();
            };
        }
        #endregion

        #region Helpers
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (this != null)
                {
                    // Hardware acceleration is turned on each time the page appears, including the
                    // replay from the resume handler.
                    _WebView?.SetAndroidAcceleration(true);
                }
            }
            catch (Exception)
            {
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Parent becomes null when the page leaves the navigation stack; unsubscribing drops
            // App's references to the handlers, which would otherwise keep this page reachable and
            // reacting to sleep and resume.
            if (Parent == null)
            {
                App.Instance.OnSleepEvent -= _OnSleep;
                App.Instance.OnResumeEvent -= _OnResume;
            }
        }

        /// <summary>
        /// The hardware back button runs BackCommand and is consumed, so the game decides how to leave.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Returning true blocks the default pop even when no BackCommand is bound.
            BackCommand?.Execute(null);
            return true;
        }
        #endregion

    }
}
