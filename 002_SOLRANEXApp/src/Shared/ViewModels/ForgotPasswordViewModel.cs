/*
 * Handles the modal password-reset screen. It checks the typed email against a pattern, sends a
 * reset request through the forgot-password service, and turns the reply's messages into an alert.
 * Command is disabled while IsBusy is set, so a second tap cannot start an overlapping request. A
 * successful request closes the modal after the alert is raised.
 */
using SOLRANEX.App.Shared.Services;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels
{
    public class ForgotPasswordViewModel : ViewModel
    {
        #region Variables

        private Command _Command;
        private string _Email;
        #endregion
        #region Properties

        /// <summary>
        /// Can-execute is !IsBusy, which _ExecuteCommand re-evaluates with ChangeCanExecute each
        /// time it sets or clears IsBusy.
        /// </summary>
        public Command Command => _Command ?? (_Command = new Command(async obj => await _ExecuteCommand(obj), obj => !IsBusy));

        public string Email
        {
            get => _Email;
            set => SetProperty(ref _Email, value);
        }

        #endregion
        #region Methods

        private async Task _ExecuteCommand(object obj)
        {
            // A non-string parameter returns before IsBusy is touched; an unknown string is only
            // written to the console.
            if (!(obj is string))
                return;

            IsBusy = true;
            Command.ChangeCanExecute();

            var action = obj as string;
            switch (action)
            {
                case "Back":
                    await base.Navigation.PopModalAsync(true);
                    break;
                case "Submit":
                    await _ExecuteForgotPassword();
                    break;
                default:
                    Console.WriteLine(action);
                    break;
            }

            IsBusy = false;
            Command.ChangeCanExecute();
        }

        private async Task _ExecuteForgotPassword()
        {
            // Title and message start as a connection error, which is what the alert shows when
            // the service returns null.
            IsLoading = true;

            string title = "Error";
            string message = "We are currently having difficulty connecting to the server. Please try again soon.";
            string button = "Close";
                // Same pattern and case rule as the feedback screen but with no match timeout.
                if (string.IsNullOrEmpty(Email) || !Regex.IsMatch(Email, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
                    await Application.Current.MainPage.DisplayAlert(title, "Please enter a valid email.", button);
                else
                {
                    IForgotPasswordService passwordService = Resolver.Resolve<IForgotPasswordService>();
                    SOLRANEXApplication.TrackEvent("Submit Reset Password");

                        ApiResult result = await passwordService.ForgotPasswordCall(Email);
                        if (result != null)
                        {
                            SOLRANEXApplication.TrackEvent("Submit Reset Password", new Dictionary<string, string>
                            {
                                ["Result"] = result.Success ? "Success" : "Failure"
                            });

                            // What the alert shows depends on how many messages came back. With
                            // none, a fixed text chosen by outcome; with one, that text, titled
                            // "Success!" only on success. With more, the first message becomes the
                            // title and the rest the body: messages A, B, C give title A and body
                            // "B\n\nC".
                            switch (result.Messages.Count)
                            {
                                case 0:
                                    if (result.Success)
                                    {
                                        title = "Success!";
                                        message = "Successfully sent password reset request.";
                                    }
                                    else
                                        message = "Failed to send password reset request.";
                                    break;
                                case 1:
                                    if (result.Success)
                                        title = "Success!";
                                    message = result.Messages.First().Message;
                                    break;
                                default:
                                    title = result.Messages.First().Message;
                                    message = string.Empty;
                                    int size = result.Messages.Count;
                                    for (int a = 1; a < size; a++)
                                    {
                                        if (a != 1)
                                            message += "\n\n";
                                        message += result.Messages[a].Message;
                                    }
                                    break;
                            }
                        }

                        SOLRANEXApplication.DisplayAlert(title, message, button);
                        // The modal closes only after a successful request; on failure the user
                        // stays on the screen to try again.
                        if (result != null && result.Success)
                        {
                            await base.Navigation.PopModalAsync(true);
                        }
                }
                IsLoading = false;
        }
        #endregion
    }
}
