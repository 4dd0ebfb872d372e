/*
 * Drives the screen where a user types a game number and entry code to earn plays of the
 * "wildtime" game. One Command runs the action named by a string from the view (Back, Play,
 * Previous, Submit, EligibleGame), while EntryCommand submits only while the account is unlocked.
 * Each time the view appears, it reloads the unplayed-game count and oldest game id through
 * Previous, then asks the throttle service whether entry is locked. SubmitEntry posts the fields
 * and then does one of two things. On success it refreshes the count; otherwise it reads the
 * server's message for an embedded HTML link, which can lock the form and appear as an alert
 * button. _GameId and PrizeGamesLeft are shared by Previous, SubmitEntry and Play.
 */
using Newtonsoft.Json.Linq;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Services;
using SOLRANEX.Core;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Core.Services.Game;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels
{
    public class EnterCodeViewModel : AuthenticatedViewModel
    {
        #region Variables

        private string _BookNumber;
        private Command _Command;
        private Command _EntryCommand;
        private string _EntryCode;
        private string _GameNumber;
        /// <summary>
        /// Game id that Play hands to GameViewModel. Previous sets it to the oldest unplayed game;
        /// after a successful submit it briefly holds the new game's id until Previous overwrites
        /// it.
        /// </summary>
        private int _GameId;
        private bool _PlayNowVisible;
        private int _PrizeGamesLeft;
        private bool _SubmitButtonEnabled;
        private bool _BorderError;
        private bool _BorderGameError;
        private bool _AccountIsUnlocked;
        private Color _BGColor;
        private string _PrizeGamesLeftText;
        private string _TicketNumber;
        private string _VIRN;

        #endregion
        #region Properties

        public string BookNumber
        {
            get => _BookNumber;
            set => SetProperty(ref _BookNumber, value);
        }
        /// <summary>
        /// Shared command for the page's buttons; the parameter string picks the action in
        /// ExecuteCommand. It is created lazily on first read, so the view and the ChangeCanExecute
        /// calls use the same instance. It has no can-execute predicate, so CanExecute always
        /// returns true.
        /// </summary>
        public Command Command => _Command ?? (_Command = new Command(async obj => await ExecuteCommand(obj)));
        /// <summary>
        /// Can-execute follows AccountIsUnlocked, so the bound control changes state only when
        /// ChangeCanExecute is raised, as the locked-account branch of SubmitEntry does.
        /// </summary>
        public Command EntryCommand => _EntryCommand ?? (_EntryCommand = new Command(async () => await ExecuteEntryCommand(), () => AccountIsUnlocked));
        public string EntryCode
        {
            get => _EntryCode;
            set => SetProperty(ref _EntryCode, value);
        }
        public string GameNumber
        {
            get => _GameNumber;
            set => SetProperty(ref _GameNumber, value);
        }
        public bool PlayNowVisible
        {
            get => _PlayNowVisible;
            set => SetProperty(ref _PlayNowVisible, value);
        }
        public int PrizeGamesLeft
        {
            get => _PrizeGamesLeft;
            // Passes OnPrizeGamesLeftChanged as the change callback, so PlayNowVisible and
            // PrizeGamesLeftText follow count updates from both Previous and SubmitEntry.
            set => SetProperty(ref _PrizeGamesLeft, value, "PrizeGamesLeft", OnPrizeGamesLeftChanged);
        }
        public string PrizeGamesLeftText
        {
            get => _PrizeGamesLeftText;
            set => SetProperty(ref _PrizeGamesLeftText, value);
        }
        public string TicketNumber
        {
            get => _TicketNumber;
            set => SetProperty(ref _TicketNumber, value);
        }
        public bool SubmitButtonEnabled
        {
            get => _SubmitButtonEnabled;
            set => SetProperty(ref _SubmitButtonEnabled, value);
        }
        public bool BorderError
        {
            get => _BorderError;
            set => SetProperty(ref _BorderError, value);
        }
        public bool BorderGameError
        {
            get => _BorderGameError;
            set => SetProperty(ref _BorderGameError, value);
        }
        public bool AccountIsUnlocked
        {
            get => _AccountIsUnlocked;
            set => SetProperty(ref _AccountIsUnlocked, value);
        }
        public Color BGColor
        {
            get => _BGColor;
            set => SetProperty(ref _BGColor, value);
        }
        public string VIRN
        {
            get => _VIRN;
            set => SetProperty(ref _VIRN, value);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Runs the action named by the string parameter and raises ChangeCanExecute around it so
        /// bound buttons re-query after IsBusy changes. A non-string parameter skips the switch; an
        /// unrecognised string throws NotImplementedException.
        /// </summary>
        private async Task ExecuteCommand(object obj)
        {
            IsBusy = true;
            Command.ChangeCanExecute();
            if (obj is string Action)
            {
                switch (Action)
                {
                    case "Back":
                        // The pop is queued on the main thread and not awaited, so this method
                        // clears IsBusy without waiting for the navigation or the 500 ms delay.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await base.Navigation.PopAsync(true);
                            await Task.Delay(500);
                        });
                        break;
                    case "Play":
                        // Once the app reports expiry, Play is skipped and the action only toggles
                        // IsBusy.
                        if (!App.Instance.IsExpired)
                            await Play();
                        break;
                    case "Previous":
                        await Previous();
                        break;
                    case "Submit":
                        await SubmitEntry();
                        break;
                    case "EligibleGame":
                        var applicationService = Resolver.Resolve<IApplicationService>();
                        // The link is the BaseUrl setting followed directly by
                        // "wildtime#eligible", with no separator added, so BaseUrl has to end with
                        // one for the path to join.
                        string url = $"{applicationService.RetrieveValue<string>("BaseUrl")}{"wildtime#eligible"}";
                        SOLRANEXApplication.TrackEvent("ELIGIBLE");
                        Device.OpenUri(new Uri(url));
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
            IsBusy = false;
            Command.ChangeCanExecute();
        }

        /// <summary>
        /// Guarded by the same expiry flag as Play, so while the app is expired a submit is ignored
        /// without any message. IsBusy and ChangeCanExecute bracket the awaited submit.
        /// </summary>
        private async Task ExecuteEntryCommand()
        {
            if (!App.Instance.IsExpired)
            {
                IsBusy = true;
                EntryCommand.ChangeCanExecute();
                await SubmitEntry();
                IsBusy = false;
                EntryCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Example: 1 gives "1 Game Available" and 3 gives "3 Games Available". A count of 0 or
        /// below hides the play button and blanks the text.
        /// </summary>
        private void OnPrizeGamesLeftChanged()
        {
            if (PrizeGamesLeft <= 0)
            {
                PlayNowVisible = false;
                PrizeGamesLeftText = string.Empty;
            }
            else
            {
                PlayNowVisible = true;
                PrizeGamesLeftText = PrizeGamesLeft.ToString() + " " + (PrizeGamesLeft == 1 ? "Game Available" : "Games Available");
            }
        }

        /// <summary>
        /// Opens the game for _GameId. Inserting GamePage beneath the current page and then popping
        /// swaps this screen for the game in the stack, so Back from the game skips the code-entry
        /// screen. Nothing happens if MainPage is not a NavigationPage.
        /// </summary>
        private async Task Play()
        {
            SOLRANEXApplication.TrackEvent("PlayNow", new Dictionary<string, string>
            {
                ["Page"] = "EnterCodesPage"
            });

            GameViewModel vm = new GameViewModel(_GameId)
            {
                Source = AppConfig.RemotePageGameURL
            };

            var page = new GamePage() { BindingContext = vm };

            if (Application.Current.MainPage is NavigationPage nconsV)
            {
                base.Navigation.InsertPageBefore(page, nconsV.CurrentPage);
                await base.Navigation.PopAsync(true);
            }
        }

        /// <summary>
        /// Clears both inputs, then reloads how many wildtime games are unplayed and which is
        /// oldest. Assigning the count updates the play button through OnPrizeGamesLeftChanged.
        /// </summary>
        private async Task Previous()
        {
            IsLoading = true;
            GameNumber = string.Empty;
            EntryCode = string.Empty;

            var response = await Resolver.Resolve<IGamesService>().Unplayed("wildtime");
            if (response.Success)
            {
                var data = response.Data;
                PrizeGamesLeft = data.Count;
                _GameId = data.Oldest;
            }
            else
            {
                // A failed call shows an alert only when the device reports no connection. A
                // failure while online leaves the count and game id unchanged and shows nothing.
                if (CrossConnectivity.Current.IsConnected != true)
                {
                    string tle = "Error";
                    string msg = "We are currently having difficulty connecting to the server. Please try again soon.";
                    string btn = "Close";
                    await Application.Current.MainPage.DisplayAlert(tle, msg, btn);
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Runs on every appearance: it starts the unplayed-games refresh, then sets the locked or
        /// unlocked look from the throttle check.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();


            // Because Command has no predicate, this check always passes and the refresh runs each
            // time.
            if (Command != null && Command.CanExecute("Previous"))
                Command.Execute("Previous");

            string result_token = "";
            var evalResponse = await Resolver.Resolve<IMIService>().CheckThrottle();
            if (evalResponse.Success)
            {
                // Takes the value of the "throttle" key; only the text "1" locks the form. A
                // missing key leaves result_token empty, which counts as unlocked.
                foreach (KeyValuePair<string, JToken> item in evalResponse.Data)
                {
                    if (item.Key == "throttle")
                    {
                        JToken token = item.Value;
                        result_token = token.ToString();
                    }
                }
                if (result_token == "1")
                {
                    AccountIsUnlocked = false;
                    SubmitButtonEnabled = false;
                    BGColor = Color.LightGray;
                }
                else
                {
                    AccountIsUnlocked = true;
                    SubmitButtonEnabled = true;
                    BGColor = Color.White;
                }
                
            }
            else
            {
                // If the throttle check itself fails, the form stays usable.
                AccountIsUnlocked = true;
                SubmitButtonEnabled = true;
                BGColor = Color.White;
            }

            // Previous, started above, clears both fields before its first await. So unless the
            // user typed during the throttle call, this leaves Submit disabled until both fields
            // are filled.
            if (string.IsNullOrEmpty(GameNumber) || string.IsNullOrEmpty(EntryCode))
            {
                SubmitButtonEnabled = false;
            }
        }

        /// <summary>
        /// Checks the two required fields, submits the entry and branches on the result. An
        /// unauthenticated user is sent to the root page instead. Every return path clears
        /// IsLoading.
        /// </summary>
        private async Task SubmitEntry()
        {
            IsLoading = true;

            if (base.IsAuthenticated)
            {
                SOLRANEXApplication.TrackEvent("SUBMIT_CODE");
                SOLRANEXApplication.TrackEvent("SubmitCode", new Dictionary<string, string>
                {
                    ["Page"] = "EnterCodesPage"
                });


                ApiResult<GameEntry> result;
                string title = "Error";
                string message = "We are currently having difficulty connecting to the server. Please try again soon.";
                string cancel = "Close";

                var gamesService = Resolver.Resolve<IGamesService>();

                if (string.IsNullOrEmpty(GameNumber))
                {
                    SOLRANEXApplication.DisplayAlert(title, "Please input Game Number", cancel);
                    IsLoading = false;
                    return;
                }

                if (string.IsNullOrEmpty(EntryCode))
                {
                    SOLRANEXApplication.DisplayAlert(title, "Please input Entry Code", cancel);
                    IsLoading = false;
                    return;
                }
                // BookNumber, TicketNumber and VIRN are sent as they are, even when empty; only
                // GameNumber and EntryCode are checked above.
                result = await gamesService.SubmitEntry("wildtime", GameNumber, BookNumber, TicketNumber, VIRN, EntryCode);
               
               
                if (result != null)
                {
                    if (result.Success)
                    {
                        BorderError = false;
                        BorderGameError = false;
                        SOLRANEXApplication.TrackEvent("SubmitCode", new Dictionary<string, string>
                        {
                            ["Result"] = "Success"
                        });
                        GameNumber = string.Empty;
                        EntryCode = string.Empty;
                        // The local increment and game id give immediate feedback; Previous at the
                        // end reloads both from the server and overwrites them.
                        PrizeGamesLeft = PrizeGamesLeft + 1;

                        _GameId = result.Data.Game.Id;

                        title = "Success!";
                        message = string.Empty;
                        // Only messages of type "Success" are shown, joined by blank lines; for
                        // example, success messages A and B give "A\n\nB".
                        foreach (ApiMessage msg in result.Messages)
                        {
                            if (msg.Type == "Success")
                            {
                                if (!string.IsNullOrEmpty(message))
                                    message += "\n\n";
                                message += msg.Message;
                            }
                        }

                        SOLRANEXApplication.DisplayAlert(title, message, cancel);

                        await Previous();
                    }
                    else
                    {
                        // Sets which field gets the error outline: the game-number border when the
                        // game check rejects the number, otherwise the entry-code border.
                        await IsGameValidAsync(GameNumber);

                        title = "Invalid Code";
                        // With no messages, message keeps the default connection text, and that
                        // text is also what gets logged as the result.
                        if (result.Messages.Count > 0)
                        {
                            message = result.Messages[0].Message; 
                        }
                            

                        SOLRANEXApplication.TrackEvent("Submit Code", new Dictionary<string, string>
                        {
                            ["Result"] = message
                        });


                        string text = result.Messages.Count > 0 ? result.Messages[0].Message : message;
                       
                        // The server message may contain an HTML anchor. For "Locked. <a
                        // href='#'>account locked</a>" this yields linkText "account locked" and
                        // linkURL "#", and the "#" is then replaced by BaseUrl.
                        string linkText = RegexImplementation("<a\\b[^>]*>(.*?)<\\/a>" , text , 1);
                        string linkURL = RegexImplementation("a\\s+(?:[^>]*?\\s+)?href=([\"'])(.*?)\\1", text, 2);

                        if (linkURL == "" || linkURL == "#")
                        {
                            var applicationService = Resolver.Resolve<IApplicationService>();
                            linkURL = $"{applicationService.RetrieveValue<string>("BaseUrl")}{""}";
                        }
                       
                        if(linkText != "") //This will check to see if there is any display text or not.
                        {
                           

                           string heading = "Invalid Code";

                           // Cuts the whole last anchor out of the message body. The example above
                           // leaves "Locked. " as the alert text, and the link text appears only
                           // as a button.
                           text = text.Replace(getLinkText("<a\\b[^>]*>(.*?)<\\/a>", text, 1), "");
                            
                            // A lock is detected only when the anchor text contains the lower-case
                            // phrase "account locked". It disables entry the same way an active
                            // throttle does in OnViewAppearing, and also clears the inputs and
                            // borders.
                            if (linkText.Contains("account locked"))
                            {
                                
                                title = heading = "Locked Account";
                                AccountIsUnlocked = false;
                                EntryCommand.ChangeCanExecute();
                                SubmitButtonEnabled = false;
                                EntryCode = "";
                                GameNumber = "";
                                BGColor = Color.LightGray;
                                BorderError = false;
                                BorderGameError = false;


                            }


                            // DisplayAlert returns true for its accept button, labelled "Cancel"
                            // here. So only the button showing the link text opens linkURL.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (!await App.Current.MainPage.DisplayAlert(heading, text, "Cancel", linkText))
                                {
                                    Launcher.TryOpenAsync(linkURL);
                                }
                            });


                        }
                        else
                        {
                            SOLRANEXApplication.DisplayAlert(title, message, cancel);
                        }


                    }
                }
                else
                {
                    // A null result is logged with its own label and shows the default connection
                    // error.
                    SOLRANEXApplication.TrackEvent("Submit Code", new Dictionary<string, string>
                    {
                        ["Result"] = "Invalid API result"
                    });

                    SOLRANEXApplication.DisplayAlert(title, message, cancel);
                }
            }
            else
            {
                await base.Navigation.PopToRootAsync(true);
            }

            IsLoading = false;

        }

        /// <summary>
        /// Returns the given group of the last match, or an empty string when nothing matches.
        /// Earlier matches in the text are overwritten in the loop.
        /// </summary>
        private string RegexImplementation(string regex, string text, int group)
        {
            string linkName = "";
            MatchCollection matches = Regex.Matches(text, regex);
            foreach (Match match in matches)
            {
                linkName = match.Groups[group].Value;
            }
            return linkName;
        }
        /// <summary>
        /// Same scan as RegexImplementation, but returns the whole text of the last match;
        /// SubmitEntry uses it to remove the anchor from the message.
        /// </summary>
        private string getLinkText(string regex, string text, int group)
        {
            string linkName = "";
            MatchCollection matches = Regex.Matches(text, regex);
            foreach (Match match in matches)
            {
                linkName = match.Value;
            }
            return linkName;
        }
        /// <summary>
        /// Checks the current GameNumber with the game-number service. If the "game" key holds "0",
        /// the game-number border is set; any other value puts the error on the entry code. A
        /// failed check clears both borders.
        /// </summary>
        private async Task IsGameValidAsync(string Gamenum)
        {
            string result_token = "";

            var evalResponse = await Resolver.Resolve<IMIService>().CheckGameNumber(GameNumber);

            if (evalResponse.Success)
            {
                foreach (KeyValuePair<string, JToken> item in evalResponse.Data)
                {
                    if (item.Key == "game")
                    {
                        JToken token = item.Value;
                        result_token = token.ToString();
                    }
                }
                if (result_token == "0")
                {
                    BorderGameError = true;
                    BorderError = false;
                }
                else
                {
                    BorderGameError = false;
                    BorderError = true;
                }
            }
            else
            {
                BorderGameError = false;
                BorderError = false;
            }
        }

        #endregion
    }
}
