/*
 * Shows a web page from the configured base URL below a top bar with a back button, all inside a
 * loading overlay. The constructor binds the web view's visibility, source, eval requester and
 * navigated and received commands to a RemoteContentViewModel, so the view model drives loading.
 * InvokeAction takes a JSON message with action and value fields. A link action opens the URL with
 * the system launcher. A page action replaces this page on the navigation stack with a feedback,
 * account history, rules or FAQ page: it inserts the new page before this one and then pops, with
 * the web view disabled during the switch.
 */
using Newtonsoft.Json;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    internal class RemoteContentPage : ExPage
    {
        #region Property Members
        private StackLayout _BadConnectionContent;
        private StackLayout _Layout;
        private LoadingView _LoadingView;
        private TopBar _TopBar;
        private ExWebView _WebView;
        #endregion Property Members

        #region Constructors

        /// <summary>
        /// pageName becomes the top bar title. urlDestination is appended to the stored BaseUrl
        /// with no separator, so a relative path such as mcontent.html?a=faq_1&amp;p=1 lands under
        /// that base.
        /// </summary>
        public RemoteContentPage(string pageName, string urlDestination)
        {
            // The page draws its own TopBar, so the navigation bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            Style = AppConfig.PageStyle;

            IApplicationService appService = Resolver.Resolve<IApplicationService>();

            var source = $"{appService.RetrieveValue<string>("BaseUrl")}{ urlDestination}";

            BindingContext = new RemoteContentViewModel()
            {
                Source = source
            };

            _TopBar = new TopBar
            {
                Alignment = TextAlignment.Start,
                BtnText = AppConfig.BackButtonText,
                MinimumHeightRequest = 50,
                Command = new Command(async () =>
                {
                    // The back button pops this page from the navigation stack.
                    await Navigation.PopAsync();
                }),
                Title = pageName
            };

            // A network error panel whose REFRESH button calls LoadPage. The panel starts hidden.
            _BadConnectionContent = new StackLayout
            {
                Padding = AppConfig.DefaultPadding,
                BackgroundColor = Color.Transparent,
                Children =
                {
                    new ExLabel
                    {
                        Text = "A network error has occurred.\n\nPlease try again.\n",
                        FontFamily = "Tahoma",
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = AppConfig.MenuTextColor
                    },
                    new ExButton
                    {
                        Command = new Command(LoadPage),
                        HorizontalOptions = LayoutOptions.Center,
                        Style = AppConfig.MenuButtonStyle,
                        Text = " REFRESH "
                    }
                },
                IsVisible = false,
            };

            _WebView = new ExWebView
            {
                BackgroundColor = AppConfig.MenuBackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The web view is visible only while IsLoading is false, because the converter negates
            // the bound value.
            _WebView.SetBinding(IsVisibleProperty, "IsLoading", BindingMode.OneWay, new Bindings.NegateBooleanConverter());
            // These paths are resolved on RemoteContentViewModel by name at runtime, so renaming a
            // view model property also requires changing the string here.
            _WebView.SetBinding(ExWebView.EvalRequesterProperty, "GameRequester");
            _WebView.SetBinding(ExWebView.NavigatedCommandProperty, "NavigatedCommand");
            _WebView.SetBinding(ExWebView.RecievedCommandProperty, "ReceivedCommand");
            _WebView.SetBinding(ExWebView.SourceProperty, "Source");

            _Layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = AppConfig.DefaultPadding,
            };
            _Layout.Children.Add(_TopBar);

            _Layout.Children.Add(_WebView);

            // The overlay wraps the whole layout, top bar included, and follows the view model's
            // IsLoading.
            _LoadingView = new LoadingView
            {
                Content = _Layout,
                Style = AppConfig.LoadingViewStyle,
            };
            _LoadingView.SetBinding(LoadingView.IsLoadingProperty, "IsLoading");

            Content = _LoadingView;
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Handles a JSON object such as {"action":"page","value":"faq"}, which replaces this page
        /// with the FAQ page. Nothing happens for non-string input, for JSON that fails to parse
        /// (the error is logged and written to debug output), or for a missing or unknown action.
        /// </summary>
        public void InvokeAction(object obj)
        {
            Debug.WriteLine("InvokeAction " + obj);

            if (obj is string)
            {
                Debug.WriteLine(obj);
                Dictionary<string, object> result;
                try
                {
                    result = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj as string);
                }
                catch (Exception e)
                {
                    SOLRANEXApplication.LogException(e);

                    Debug.WriteLine(e.Message);

                    return;
                }

                // An empty message or a JSON null gives no object and is ignored.
                if (result == null) return;

                // A missing action becomes an empty string, and a non-string action becomes null;
                // both fall to the default case. value stays an object, so each case checks its
                // type.
                var action = result.ContainsKey("action") ? result["action"] as string : "";
                var value = result.ContainsKey("value") ? result["value"] : null;

                switch (action)
                {
                    default:
                        break;
                    case "link":
                        // A value that is not a string, or is an empty string, ends the call here.
                        var url = value is string ? value as string : null;

                        if (string.IsNullOrEmpty(url)) return;
                        // The task returned by the launcher is not awaited, so InvokeAction
                        // returns at once.
                        Launcher.TryOpenAsync(url);
                        break;
                    case "page":
                        var page = value is string ? value as string : null;

                        if (string.IsNullOrEmpty(page)) return;
                        switch (page)
                        {
                            default:
                                break;
                            case "feedback":
                                // Each page change runs on the main thread. The web view is
                                // disabled, the new page is inserted below this one, and this page
                                // is popped, so the new page takes this page's place. After 500 ms
                                // the web view is enabled again.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    _WebView.IsEnabled = false;
                                    Navigation.InsertPageBefore(new FeedbackPage(), this);
                                    await Navigation.PopAsync();

                                    await Task.Delay(500);

                                    _WebView.IsEnabled = true;
                                });
                                break;
                            case "history":
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    var userService = Resolver.Resolve<IUserService>();
                                    // Account history opens only for an authenticated user.
                                    // Otherwise an alert is shown and this page stays.
                                    if (userService.Authenticated)
                                    {
                                        _WebView.IsEnabled = false;
                                        Navigation.InsertPageBefore(new AccountHistoryPage(), this);
                                        await Navigation.PopAsync();

                                        await Task.Delay(500);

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

                                    // The rules and FAQ pages reuse this class with a fixed
                                    // content path and title.
                                    Navigation.InsertPageBefore(new RemoteContentPage("Rules", "mcontent.html?a=rules_1&p=1"), this);
                                    await Navigation.PopAsync();

                                    await Task.Delay(500);

                                    _WebView.IsEnabled = true;
                                });
                                break;
                            case "faq":
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    _WebView.IsEnabled = false;

                                    Navigation.InsertPageBefore(new RemoteContentPage("FAQ", "mcontent.html?a=faq_1&p=1"), this);
                                    await Navigation.PopAsync();

                                    await Task.Delay(500);

                                    _WebView.IsEnabled = true;
                                });
                                break;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Queues on the main thread a reset that hides the error panel, turns the loading overlay
        /// on and makes the web view fully transparent. Task.Delay(0) completes at once, so all
        /// three changes apply in the same main-thread call.
        /// </summary>
        private void LoadPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(0);

                _BadConnectionContent.IsVisible = false;
                _LoadingView.IsLoading = true;
                _WebView.Opacity = 0;
            });
        }
        #endregion Methods
    }
}
