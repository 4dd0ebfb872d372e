/*
 * Concrete analytics service that sends exceptions to App Center Crashes and plain events to App
 * Center Analytics. The string overloads build Properties and reach the Properties TrackEvent,
 * while timed events and session pause and resume are accepted but do nothing.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Analytics;

namespace SOLRANEX.App.Shared.Services.Analytics {
    public class MicrosoftAnalyticsService : AService, IAnalyticsService {
        public override Type IService {
            get { return typeof(IAnalyticsService); }
        }

        public void EndTimedEvent(string id) {}

        public void LogException(Exception exception) {
            Crashes.TrackError(exception);
        }

        /// <summary>
        /// The message argument is dropped, and only the exception is sent.
        /// </summary>
        public void LogException(Exception exception, string message) {
            this.LogException(exception);
        }

        public void PauseSession(object obj) {}

        public void ResumeSession(object obj) {}

        public void TrackEvent(Properties properties) {
            // Fails the contract with ArgumentException when the Id is null or empty, before
            // anything is sent.
            Core.Validation.SOLRANEXContract.Requires<ArgumentException>(!String.IsNullOrEmpty(properties.Id), $"Properties ID cannot be null or emtpy");
            // A null or empty Values dictionary is sent as null rather than as an empty map.
            if (properties.Values != null && properties.Values.Count > 0) {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(properties.Id, properties.Values);
            } else {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(properties.Id, null);
            }
        }

        public void TrackEvent(string id) {
            this.TrackEvent(new Properties(id));
        }

        public void TrackEvent(string id, Dictionary<string, string> properties) {
            this.TrackEvent(new Properties(id, properties));
        }

        /// <summary>
        /// All three timed-event overloads are no-ops, and the string ones do not even build
        /// Properties.
        /// </summary>
        public void TrackTimedEvent(Properties properties) {}

        public void TrackTimedEvent(string id) {}

        public void TrackTimedEvent(string id, Dictionary<string, string> properties) {}
    }
}
