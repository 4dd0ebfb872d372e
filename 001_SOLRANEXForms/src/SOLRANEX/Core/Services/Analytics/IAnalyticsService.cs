using System;
using System.Collections.Generic;

namespace SOLRANEX.Core.Services.Analytics
{
    /// <summary>
    /// An analytics back end; several may be registered side by side.
    /// </summary>
    public interface IAnalyticsService : IService
    {
        void EndTimedEvent(string id);

        void LogException(Exception exception);

        void LogException(Exception exception, string message);

        /// <summary>
        /// Called with the platform's activity/context when the app pauses.
        /// </summary>
        void PauseSession(object obj);

        /// <summary>
        /// Called with the platform's activity/context when the app resumes.
        /// </summary>
        void ResumeSession(object obj);

        void TrackEvent(Properties properties);

        void TrackEvent(string id);

        void TrackEvent(string id, Dictionary<string, string> properties);

        void TrackTimedEvent(Properties properties);

        void TrackTimedEvent(string id);

        void TrackTimedEvent(string id, Dictionary<string, string> properties);
    }
}
