using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SOLRANEX.App.Droid;
using SOLRANEX.App.Shared.Services.Analytics;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Analytics;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Core.Validation;


namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// Firebase Analytics Service
    /// </summary>
    class FirebaseAnalyticsService : AFirebaseAnalyticsService
    {
        /// <summary>
        /// Nothing in this class clears the flag, so TrackEvent always goes on past the check.
        /// </summary>
        private bool isfireBaseAnalyticsActive;
        /// <summary>
        /// Matches any whitespace run; with "" as replacement, "Submit Code" becomes "SubmitCode".
        /// </summary>
        private static readonly Regex sWhitespace = new Regex(@"\s+");
        Firebase.Analytics.FirebaseAnalytics fireBaseAnalytics;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirebaseAnalyticsService"/> class.
        /// </summary>
        public FirebaseAnalyticsService()
        {
            isfireBaseAnalyticsActive = true;
            fireBaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext);
        }

        /// <summary>
        /// Ends a timed event.
        /// </summary>
        /// <param name="id">The id for the event to end.</param>
        public override void EndTimedEvent(string id)
        {
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        public override void LogException(Exception exception)
        {
        }

        public override void LogException(Exception exception, string message)
        {
        }

        /// <summary>
        /// Pauses a session.
        /// </summary>
        public override void PauseSession(object obj)
        {
        }

        /// <summary>
        /// Resumes a session.
        /// </summary>
        public override void ResumeSession(object obj)
        {
        }

        /// <summary>
        /// Tracks an event.
        /// </summary>
        /// <param name="properties">Properties of the event.</param>        
        public override void TrackEvent(Properties properties)
        {

            if (!isfireBaseAnalyticsActive)
                return;

            // A null or empty Id throws before anything is logged.
            SOLRANEXContract.Requires<ArgumentException>(!string.IsNullOrEmpty(properties.Id), "Properties ID cannot be null or emtpy");

            // args is the same dictionary as properties.Values, so UserID added below also lands
            // in the bundle and stays in the caller's properties.
            var args = this.ToFirebaseArgs(properties);
            var usrService = Resolver.Resolve<IUserService>();

            if (usrService.Authenticated)
            {
                string userId = usrService.CurrentUser.Profile["ng_id"];
                // Dictionary.Add throws if the caller already supplied a "UserID" value.
                properties.Values.Add("UserID", userId);
            }
            // Reached only with no values and no signed-in user; once UserID is added the count is
            // at least 1.
            if (args.Count <= 0)
            {
                fireBaseAnalytics.LogEvent(ReplaceWhitespace(properties.Id, ""), null);
                return;
            }
            Android.OS.Bundle firebaseBundle = new Android.OS.Bundle();
            // Id is compared after whitespace removal, so "Submit Code" also takes this branch.
            if (ReplaceWhitespace(properties.Id, "") == "SubmitCode")
            {
                foreach (var _firebaseAnalytics in args)
                {
                    // A Result containing both "invalid" and "codes" (case-sensitive) is logged as
                    // "Invalid Code" instead of its text.
                    if (_firebaseAnalytics.Key == "Result" && _firebaseAnalytics.Value.Contains("invalid") && _firebaseAnalytics.Value.Contains("codes"))
                    {
                        firebaseBundle.PutString(ReplaceWhitespace(_firebaseAnalytics.Key.ToString(), ""), "Invalid Code");
                        continue;
                    }
                    firebaseBundle.PutString(ReplaceWhitespace(_firebaseAnalytics.Key.ToString(), ""), _firebaseAnalytics.Value);
                }
            }
            else
            {
                foreach (var _firebaseAnalytics in args)
                {
                    firebaseBundle.PutString(ReplaceWhitespace(_firebaseAnalytics.Key.ToString(), ""), _firebaseAnalytics.Value);
                }
            }
            fireBaseAnalytics.LogEvent(ReplaceWhitespace(properties.Id, ""), firebaseBundle);

        }

        /// <summary>
        /// Tracks a timed event.
        /// </summary>
        /// <param name="properties">Properties of the event.</param>  
        public override void TrackTimedEvent(Properties properties)
        {
        }

        /// <summary>
        /// Converts from the SOLRANEX properties object to the Firebase Analytics format.
        /// </summary>
        /// <param name="properties">The properties to convert.</param>
        protected Dictionary<string, string> ToFirebaseArgs(Properties properties)
        {
            return properties.Values;
        }
        public static string ReplaceWhitespace(string input, string replacement)
        {
            return sWhitespace.Replace(input, replacement);
        }
    }
}
