/*
 * Backs a login screen: one command takes a string parameter and dispatches to back, login,
 * forgot-password or sign-up, and is disabled while IsBusy is set. Login sends Username and
 * Password to IUserService; success replaces this page with the code-entry page, and failure shows
 * the server's first message, turning an HTML link inside it into a button on the alert.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace SOLRANEX.App.Shared.ViewModels
{
    public class LoginViewModel : ViewModel
    {
        #region Fields

        private Command _Command;
        private bool _HidePassword = true;
        private string _Password;
        private string _Username;
        
        #endregion

        #region Constructors

        public LoginViewModel() { }

        #endregion

        #region Properties

        /// <summary>
        /// CanExecute reads IsBusy, so _ExecuteCommand raises ChangeCanExecute each time it changes
        /// the flag.
        /// </summary>
        public Command Command => _Command ??
                                  (_Command =
                                      new Command(async obj => await _ExecuteCommand(obj), obj => !IsBusy));

        public string Password
        {
            get { return _Password; }
            set { SetProperty(ref _Password, value); }
        }

        public string Username
        {
            get { return _Username; }
            set { SetProperty(ref _Username, value); }
        }

        public bool HidePassword
        {
            get { return _HidePassword; }
            set { SetProperty(ref _HidePassword, value); }
        }
        #endregion

        #region Methods
        private async Task _ExecuteCommand(object obj)
        {
            // Parameters that are not strings are ignored, and unknown strings only set and clear
            // the busy state.
            if (!(obj is string)) return;
            IsBusy = true;
            Command.ChangeCanExecute();
            switch (obj as string)
            {
                case "Back":
                    await Navigation.PopAsync(true);
                    break;
                case "Login":
                    await _ExecuteLoginCommand();
                    break;
                case "Forgot":
                    // The browser launch is not awaited, so the command finishes without waiting
                    // for it.
                    Launcher.TryOpenAsync("https://www.instant-games.example/?neodl=forgotpassword");
                        SOLRANEXApplication.TrackEvent("FORGOT_PASSWORD");
                    break;
                case "Signup":
                    SOLRANEXApplication.TrackEvent("SIGN_UP");
                    Launcher.TryOpenAsync("https://www.instant-games.example/?NeoDL=Registration");
                        break;
            }
            IsBusy = false;
            Command.ChangeCanExecute();
        }

        /// <summary>
        /// Two login events are tracked for every response; a null response gets a generic
        /// connection error.
        /// </summary>
        public async Task _ExecuteLoginCommand()
        {
            IsLoading = true;
            var response = await Resolver.Resolve<IUserService>().Authenticate(Username, Password, true);
            if(response != null)
            {
                SOLRANEXApplication.TrackEvent("LOGIN");
                SOLRANEXApplication.TrackEvent("Login", new System.Collections.Generic.Dictionary<string, string> { { "Result", response.Success ? "Success" : "Failure" } });
                if (response.Success)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Pops the login page without animation and pushes the code-entry page
                        // onto the app's main navigation.
                        await Navigation.PopAsync(false);
                        await App.Instance.MainPage.Navigation.PushAsync(new EnterCodesPage(), false);
                    });
                }
                else
                {
                    string title = "Error";
                    string message = "We're currently having difficulties connecting to the server. Please try again.";
                    if (response.Messages.Count > 0)
                    {
                        title = response.Messages[0].Type;
                        message = response.Messages[0].Message;
                        string htmlText = response.Messages[0].Message;
                        // For a message like Locked. <a href='/help'>Get help</a>, linkText
                        // becomes Get help and linkURL /help; with several anchors the last one
                        // wins.
                        string linkText = RegexImplementation(@"<a\b[^>]*>(.*?)<\/a>", htmlText, 1);
                        string linkURL = RegexImplementation(@"a\s+(?:[^>]*?\s+)?href=([""'])(.*?)\1", htmlText, 2);
                        // An href that is missing, unquoted or just # falls back to the
                        // application's BaseUrl value.
                        if (linkURL == "" || linkURL == "#")
                        {
                            var appLinks = Resolver.Resolve<IApplicationService>();
                            linkURL = string.Format("{0}{1}", appLinks.RetrieveValue<string>("BaseUrl"), "");
                        }
                        if (linkText != "")
                        {
                            string heading = "Error";
                            // Removes the whole anchor tag from the message, so the example above
                            // shows only Locked. in the alert body.
                            message = message.Replace(getLinkText(@"<a\b[^>]*>(.*?)<\/a>", htmlText, 1), "");
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(heading, message, "Close", linkText);
                                // DisplayAlert returns false for the second button, which carries
                                // linkText, so only that choice opens the link.
                                if (!result) Launcher.TryOpenAsync(linkURL);
                            });

                        }
                        else
                        {
                            SOLRANEXApplication.DisplayAlert(title, message, "Close");
                        }
                    }
                    else
                    {
                        SOLRANEXApplication.DisplayAlert(title, message, "Close");
                    }

                }
            }
            else
            {
                SOLRANEXApplication.DisplayAlert("Error", "We're currently having difficulties connecting to the server. Please try again.", "Close");
            }
            IsLoading = false;

        }

        /// <summary>
        /// Returns the given group of the last match in text, or an empty string when nothing
        /// matches.
        /// </summary>
        string RegexImplementation(string regex, string text, int group)
        {
            string retVal = "";
            Regex regx;
            MatchCollection matches;
            regx = new Regex(regex);
            matches = regx.Matches(text);
            foreach (Match match in matches)
            {
                retVal = match.Groups[group].Value;
            }
            return retVal;
        }
        /// <summary>
        /// Like RegexImplementation but returns the full text of the last match, tags included, for
        /// removal from the message.
        /// </summary>
        string getLinkText(string regex, string text, int group)
        {
            string retVal = "";
            Regex regx;
            MatchCollection matches;
            regx = new Regex(regex);
            matches = regx.Matches(text);
            foreach (Match match in matches)
            {
                retVal = match.Value;
            }
            return retVal;
        }
        #endregion
    }
}
