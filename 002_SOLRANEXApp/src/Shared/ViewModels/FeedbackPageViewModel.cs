/*
 * Backs the feedback form, which collects a name, email, subject and message and sends them
 * through the support service. For a signed-in user, the constructor and OnAuthenticationChanged
 * fill the name and email from the profile and lock those fields with a grey background;
 * signed-out users type them in. The string-keyed Command handles Back and Submit. SubmitEntry
 * checks the fields in a fixed order before calling the service and showing its reply.
 */
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Support;
using SOLRANEX.Core.Validation;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels
{
    class FeedbackPageViewModel : AuthenticatedViewModel
    {
        #region Variables

        private Command _Command;
        private string _Email;
        private string _Message;
        private string _Name;
        private string _Subject;
        private bool _IsEnabled;
        /// <summary>
        /// Background for the name and email entries: defaultEntryColor while they are editable,
        /// disabledEntryColor while they are filled from the signed-in profile.
        /// </summary>
        private Color _EntryBGColor;
        private Color defaultEntryColor = Color.FromHex("#F2F2F2");
        private Color disabledEntryColor = Color.Gray;

        #endregion
        #region Properties

        public Command Command => _Command ?? (_Command = new Command(async obj => await ExecuteCommand(obj)));
        public string Email
        {
            get => _Email;
            set => SetProperty(ref _Email, value);
        }
        public string Message
        {
            get => _Message;
            set => SetProperty(ref _Message, value);
        }
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }
        public string Subject
        {
            get => _Subject;
            set => SetProperty(ref _Subject, value);
        }
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }
        public Color EntryBGColor
        {
            get => _EntryBGColor;
            set => SetProperty(ref _EntryBGColor, value);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets each field to an empty string, then applies the same signed-in prefill and lock
        /// that OnAuthenticationChanged does.
        /// </summary>
        public FeedbackPageViewModel()
        {
            Email = string.Empty;
            Message = string.Empty;
            Name = string.Empty;
            Subject = string.Empty;
            Title = "Feedback";

            if (base.IsAuthenticated)
            {
                // Name is the first and last profile items joined by a space; for example, first
                // "A" and last "B" give "A B".
                Name = base.User.GetProfileItem<string>("first") + " " + base.User.GetProfileItem<string>("last");
                Email = base.User.Email;
                IsEnabled = false;
                EntryBGColor = disabledEntryColor;
            }
            else
            {
                IsEnabled = true;
                EntryBGColor = defaultEntryColor;
            }
        }

        /// <summary>
        /// Unknown strings throw NotImplementedException. A non-string parameter does nothing
        /// except toggle IsBusy.
        /// </summary>
        private async Task ExecuteCommand(object obj)
        {
            IsBusy = true;
            Command.ChangeCanExecute();
            if (obj is string action)
            {
                switch (action)
                {
                    case "Back":
                        await base.Navigation.PopAsync(true);
                        await Task.Delay(500);
                        break;
                    case "Submit":
                        await SubmitEntry();
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
            IsBusy = false;
            Command.ChangeCanExecute();
        }

        /// <summary>
        /// Checks name, email, subject and message in that order through SOLRANEXContract.Validate,
        /// with MissingData as the handler and a message for each. The service is called only if
        /// every check passes. A null service result shows no alert.
        /// </summary>
        private async Task SubmitEntry()
        {
            IsLoading = true;

            if (SOLRANEXContract.Validate(!string.IsNullOrWhiteSpace(Name), MissingData, "The Name field is required."))
            {
                // The 250 ms timeout bounds the match time; a match that runs out of time counts
                // as an invalid address.
                bool validEmail;
                try
                {
                    validEmail = !string.IsNullOrEmpty(Email) && Regex.IsMatch(Email, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                }
                catch (RegexMatchTimeoutException)
                {
                    validEmail = false;
                }
                if (SOLRANEXContract.Validate(validEmail, MissingData, "A valid email is required."))
                {
                    if (SOLRANEXContract.Validate(!string.IsNullOrWhiteSpace(Subject), MissingData, "The Subject field is required."))
                    {
                        if (SOLRANEXContract.Validate(!string.IsNullOrWhiteSpace(Message), MissingData, "The Inquiry field is required."))
                        {
                            ApiResult result = await Resolver.Resolve<ISupportService>().SubmitFeedback(Name, Email, Subject, Message);
                            if (result != null)
                            {
                                if (result.Success)
                                {
                                    // Only Subject and Message are cleared on success, so the name
                                    // and email stay filled for another submission.
                                    Subject = string.Empty;
                                    Message = string.Empty;

                                    string message = "Thank you for your feedback.";
                                    if (result.Messages.Count > 0)
                                        message = result.Messages[0].Message;

                                    SOLRANEXApplication.DisplayAlert("Success", message, "Close");
                                }
                                else
                                {
                                    // On failure, the first server message supplies both the alert
                                    // title (from its Type) and the text. With no messages, a
                                    // generic connection error is shown.
                                    string title = "Error";
                                    string message = "We're currently having difficulties connecting to the server. Please try again.";

                                    if (result.Messages.Count > 0)
                                    {
                                        title = result.Messages[0].Type;
                                        message = result.Messages[0].Message;
                                    }

                                    SOLRANEXApplication.DisplayAlert(title, message, "Close");
                                }
                            }
                        }
                    }
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Shows the validation text in an error alert and clears IsBusy; ExecuteCommand clears it
        /// again after SubmitEntry returns.
        /// </summary>
        private void MissingData(object obj)
        {
            SOLRANEXApplication.DisplayAlert("Error", obj.ToString(), "Close");
            IsBusy = false;
        }

        /// <summary>
        /// Re-syncs the name and email fields when sign-in state changes. Signing out blanks both
        /// and makes them editable again.
        /// </summary>
        protected override void OnAuthenticationChanged()
        {
            if (base.IsAuthenticated && base.User != null)
            {
                Name = base.User.GetProfileItem<string>("first") + " " + base.User.GetProfileItem<string>("last");
                Email = base.User.Email;
                IsEnabled = false;
                EntryBGColor = disabledEntryColor;
            }
            else
            {
                Name = string.Empty;
                Email = string.Empty;
                IsEnabled = true;
                EntryBGColor = defaultEntryColor;
            }
        }
        #endregion
    }
}
