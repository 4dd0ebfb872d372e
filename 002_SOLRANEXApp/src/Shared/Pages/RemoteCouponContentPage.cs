/*
 * Shows remote HTML content in a web view, optionally under a top bar with a back button. The
 * address is the app's configured BaseUrl joined to a relative destination. The page is its own
 * binding context holder: a RemoteContentViewModel carrying the same address feeds the web view's
 * bindings and the loading overlay. InvokeAction takes JSON strings of the form {"action":...,
 * "value":...}. A "link" action opens an external URL, and a "page" action replaces this page on
 * the navigation stack with a feedback, account-history, rules or FAQ page.
 */
using Newtonsoft.Json;
using SOLRANEX.App.Shared.Bindings;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.Data.Web;
using SOLRANEX.Forms.MVVM.Pages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;
using WebNavigatedEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatedEventArgs;
using WebNavigationEventArgs = SOLRANEX.Forms.Data.Web.WebNavigationEventArgs;

namespace SOLRANEX.App.Shared.Pages
{
    class RemoteCouponContentPage : ExPage
    {
        #region View
        private StackLayout _BadConnectionContent;
        private StackLayout _Layout;
        private LoadingView _LoadingView;
        private TopBar _TopBar;
        private WebViewCustom _WebView;
        #endregion

        #region Constructors
        /// <summary>
        /// pageName becomes the top bar title; urlDestination is appended to BaseUrl; topBar
        /// decides whether the bar is shown at all.
        /// </summary>
        public RemoteCouponContentPage(string pageName, string urlDestination, bool topBar = false)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            this.BackgroundColor = AppConfig.BackgroundColor;

            var appService = SOLRANEX.Core.IOC.Resolver.Resolve<IApplicationService>();
            // The two parts are joined with no separator, so base "B/" and destination "x.html"
            // give "B/x.html", and any slash must already be present in one of them.
            string url = string.Format("{0}{1}", appService.RetrieveValue<string>("BaseUrl"), urlDestination);

            //====================
            this.BindingContext = new SOLRANEX.App.Shared.ViewModels.RemoteContentViewModel()
            {
                Source = url
            };

            //====================
            _TopBar = new TopBar()
            {
                Alignment = TextAlignment.Start,
                BtnText = AppConfig.BackButtonText,
                HeightRequest = 60,
                Margin = new Thickness(10, 0, 10, 0),
                Command = new Command(async () =>
                {
                     // The top bar's button simply pops this page off the navigation stack.
                     await Navigation.PopAsync();
                }),
                Title = pageName
            };

            //====================
            _BadConnectionContent = new StackLayout()
            {
                Padding = AppConfig.DefaultPadding,
                BackgroundColor = Color.Transparent,
                Children = {
                    new ExLabel()
                    {
                        // This panel starts hidden, and LoadPage hides it again when a reload
                        // begins.
                        Text = "A network error has occurred.\n\nPlease try again.\n",
                        FontFamily = "Tahoma",
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = AppConfig.MenuTextColor
                    },
                     new ExButton()
                    {
                        Command = new Command(LoadPage),
                        HorizontalOptions = LayoutOptions.Center,
                        Style = AppConfig.MenuButtonStyle,
                        Text = " REFRESH "
                    }
                },
                IsVisible = false
            };


            //====================
            _WebView = new WebViewCustom()
            {
                BackgroundColor = AppConfig.MenuBackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = url
            };
            // NegateBooleanConverter hides the web view while IsLoading is true and shows it once
            // loading ends.
            _WebView.SetBinding(IsVisibleProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.IsLoading), BindingMode.Default, new NegateBooleanConverter());
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.EvalRequesterProperty, "GameRequester");
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.NavigatedCommandProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.NavigatedCommand));
            // The eval requester, navigated command, received command and source are read from the
            // RemoteContentViewModel set above; nameof yields the plain paths "NavigatedCommand"
            // and "Source".
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.RecievedCommandProperty, "ReceivedCommand");
            _WebView.SetBinding(SOLRANEX.Forms.Controls.ExWebView.SourceProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.Source));

            //====================
            _Layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Without the top bar, the web view fills the layout, and leaving the page relies on
            // system navigation.
            if (topBar == true)
            {
                _Layout.Children.Add(_TopBar);
            }
            _Layout.Children.Add(_WebView);


            //====================
            _LoadingView = new LoadingView()
            {
                Content = _Layout,
                Style = AppConfig.LoadingViewStyle
            };
            // The overlay shares the same IsLoading as the web view's visibility binding, so the
            // spinner and the content alternate.
            _LoadingView.SetBinding(LoadingView.IsLoadingProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.IsLoading), BindingMode.Default);
            Content = _LoadingView;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Expects a JSON object string such as {"action":"page","value":"faq"}. Input that is not
        /// a string is ignored, and unparsable JSON is logged and dropped.
        /// </summary>
        public void InvokeAction(Object obj)
        {
            Debug.WriteLine("InvokeAction " + obj?.ToString());
            if (obj is string)
            {
                Debug.WriteLine(obj);

                Dictionary<string, object> json = null;

                try
                {
                    json = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj as string);
                }
                catch (Exception err)
                {
                    SOLRANEXApplication.LogException(err);
                    Debug.WriteLine(err.Message);
                    return;
                }

                // An empty message or a JSON null gives no object and is ignored.
                if (json == null) return;

                // A missing "action" becomes "" and a non-string one becomes null; neither matches
                // a case, so the message is ignored.
                string act = json.ContainsKey("action") ? json["action"] as string : "";
                // After Newtonsoft parsing, a numeric or nested "value" is not a string, so the
                // string checks below reject it.
                object val = json.ContainsKey("value") ? json["value"] : null;

                switch (act)
                {
                    case "link":
                        {
                            string link = val is string ? val as string : null;
                            if (string.IsNullOrEmpty(link))
                                break;

                            // The returned task is not awaited; TryOpenAsync opens the link with
                            // whatever the platform can handle it.
                            Launcher.TryOpenAsync(link);
                            break;
                        }
                    case "page":
                        {
                            // A missing or empty page name returns at once, which has the same
                            // effect as the break used for links.
                            string page = val is string ? val as string : null;
                            if (string.IsNullOrEmpty(page))
                                return;
                            // A page name other than the four listed falls through and does
                            // nothing.
                            switch (page)
                            {
                                case "feedback":
                                    // Navigation must run on the UI thread, and InvokeAction may
                                    // be called from the web view's message callback.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        // The web view is disabled while the pages are swapped and
                                        // re-enabled 500 ms after the pop completes, so taps
                                        // during the transition don't start another action.
                                        _WebView.IsEnabled = false;
                                        // Inserting the new page below this one and then popping
                                        // replaces this page in place, so back from the new page
                                        // goes to whatever was under this one.
                                        Navigation.InsertPageBefore(new FeedbackPage(), this);
                                        await Navigation.PopAsync();
                                        await System.Threading.Tasks.Task.Delay(500);
                                        _WebView.IsEnabled = true;
                                    });
                                    break;
                                case "history":
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        // Account history is opened only for a signed-in user;
                                        // otherwise an alert is shown and the stack is left as it
                                        // is.
                                        if (SOLRANEX.Core.IOC.Resolver.Resolve<SOLRANEX.Core.Services.User.IUserService>().Authenticated)
                                        {
                                            _WebView.IsEnabled = false;
                                            Navigation.InsertPageBefore(new AccountHistoryPage(), this);
                                            await Navigation.PopAsync();
                                            await System.Threading.Tasks.Task.Delay(500);
                                            _WebView.IsEnabled = true;
                                        }
                                        else
                                        {
                                            SOLRANEXApplication.DisplayAlert("Error", "Please sign in to view your account history.", "Close");
                                        }
                                    });
                                    break;
                                case "rules":
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        _WebView.IsEnabled = false;
                                        // Rules and FAQ reuse RemoteContentPage with fixed
                                        // relative addresses, which are joined to BaseUrl in the
                                        // same way as here.
                                        Navigation.InsertPageBefore(new RemoteContentPage("Rules", "mcontent.html?a=rules_1&p=1"), this);
                                        await Navigation.PopAsync();
                                        await System.Threading.Tasks.Task.Delay(500);
                                        _WebView.IsEnabled = true;
                                    });
                                    break;
                                case "faq":
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        _WebView.IsEnabled = false;
                                        Navigation.InsertPageBefore(new RemoteContentPage("FAQ", "mcontent.html?a=faq_1&p=1"), this);
                                        await Navigation.PopAsync();
                                        await System.Threading.Tasks.Task.Delay(500);
                                        _WebView.IsEnabled = true;
                                    });
                                    break;
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Starts a reload state on the UI thread: it hides the network-error panel, turns the
        /// loading overlay on and makes the web view fully transparent.
        /// </summary>
        private void LoadPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await System.Threading.Tasks.Task.Delay(0);
                _BadConnectionContent.IsVisible = false;
                _LoadingView.IsLoading = true;
                _WebView.Opacity = 0;
            });
        }
        /// <summary>
        /// Turns the loading overlay off once navigation finishes; WebViewNavigating below turns it
        /// on when navigation starts.
        /// </summary>
        private void WebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            _LoadingView.IsLoading = false;
        }
        private void WebViewNavigating(object sender, WebNavigationEventArgs e)
        {
            _LoadingView.IsLoading = true;
        }

        #endregion

        #region Events
        /// <summary>
        /// Pops this page off the navigation stack.
        /// </summary>
        private async void OnOKClicked()
        {
            await Navigation.PopAsync();
        }
        #endregion
    }
}
