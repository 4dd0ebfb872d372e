using System;
using System.Collections.Generic;
using Android.Content;
using Flurry.Analytics;
using SOLRANEX.App.Shared.Services.Analytics;
using SOLRANEX.Core.Services.Analytics;
using SOLRANEX.Core.Validation;
using SOLRANEX.Forms;

namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// A Xamarin.Android specific analytics service that
    /// tracks events through Flurry.
    /// </summary>
    public class FlurryAnalyticsService : AFlurryAnalyticsService
    {
        /// <summary>
        /// Exceptions are not sent to Flurry; both overloads do nothing.
        /// </summary>
        public override void LogException(Exception exception)
        {
        }

        public override void LogException(Exception exceptionm, string message)
        {
        }

        /// <summary>
        /// Ends the Flurry session for the given context.
        /// </summary>
        public override void PauseSession(Object obj)
        {
            // A non-Context argument reaches Flurry as null; any failure is logged instead of
            // thrown, so lifecycle callers keep running.
            try
            {
                FlurryAgent.OnEndSession(obj as Context);
            }
            catch (Exception e)
            {
                SOLRANEXApplication.LogException(e);
            }
        }

        /// <summary>
        /// Starts the Flurry session for the given context.
        /// </summary>
        public override void ResumeSession(Object obj)
        {
            try
            {
                FlurryAgent.OnStartSession(obj as Context);
            }
            catch (Exception e)
            {
                SOLRANEXApplication.LogException(e);
            }
        }

        /// <summary>
        /// Tracks an event and its contained properties.
        /// </summary>
        /// <param name="properties">Contains an ID property specifying the name of the event to track and additional metadata.</param>
        public override void TrackEvent(Properties properties)
        {
            // An empty Id throws here, whereas TrackTimedEvent returns quietly.
            SOLRANEXContract.Requires<ArgumentException>(!String.IsNullOrEmpty(properties.Id), "Properties ID cannot be null or emtpy");

            var args = this.ToFlurryArgs(properties);

            // Empty values use the overload without parameters.
            if (args.Count > 0)
            {
                FlurryAgent.LogEvent(properties.Id, args);
            }
            else
            {
                FlurryAgent.LogEvent(properties.Id);
            }
        }

        /// <summary>
        /// Tracks a timed event and its contained properties.
        /// </summary>
        /// <param name="properties">Contains an ID property specifying the name of the event to track and additional metadata.</param>
        public override void TrackTimedEvent(Properties properties)
        {
            if (String.IsNullOrEmpty(properties.Id))
            {
                return;
            }

            var args = this.ToFlurryArgs(properties);

            if (args.Count > 0)
            {
                // true marks the event as timed.
                FlurryAgent.LogEvent(properties.Id, args, true);
            }
            else
            {
                FlurryAgent.LogEvent(properties.Id, true);
            }
        }

        /// <summary>
        /// Converts from the SOLRANEX properties object to the Flurry
        /// format.
        /// </summary>
        /// <param name="properties">The properties to convert.</param>
        protected Dictionary<string, string> ToFlurryArgs(Properties properties)
        {
            // Returns the caller's dictionary itself, not a copy.
            return properties.Values;
        }
    }
}
