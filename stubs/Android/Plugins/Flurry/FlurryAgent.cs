// Stand-in for the Flurry Analytics Android binding (not served on NuGet here): FlurryAgent keeps its sessions
// and events; its log settings and key have no effect here.
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Flurry.Analytics
{
    public static class FlurryAgent
    {
        /// <summary>
        /// True between OnStartSession and OnEndSession.
        /// </summary>
        public static bool IsSessionActive { get; private set; }

        /// <summary>
        /// Every event logged, in order.
        /// </summary>
        public static List<FlurryEvent> Events { get; } = new List<FlurryEvent>();

        /// <summary>
        /// The ids of the timed events ended, in order.
        /// </summary>
        public static List<string> EndedTimedEvents { get; } = new List<string>();

        public static void SetLogEnabled(bool isEnabled)
        {
        }

        public static void SetLogEvents(bool logEvents)
        {
        }

        public static void SetLogLevel(LogPriority logLevel)
        {
        }

        public static void Init(Context context, string apiKey)
        {
        }

        public static void OnStartSession(Context context)
        {
            IsSessionActive = true;
        }

        public static void OnEndSession(Context context)
        {
            IsSessionActive = false;
        }

        public static void LogEvent(string eventId)
        {
            LogEvent(eventId, null, false);
        }

        public static void LogEvent(string eventId, bool timed)
        {
            LogEvent(eventId, null, timed);
        }

        public static void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            LogEvent(eventId, parameters, false);
        }

        public static void LogEvent(string eventId, IDictionary<string, string> parameters, bool timed)
        {
            lock (Events)
            {
                Events.Add(new FlurryEvent(eventId, parameters == null ? null : new Dictionary<string, string>(parameters), timed));
            }
        }

        public static void EndTimedEvent(string eventId)
        {
            lock (EndedTimedEvents)
            {
                EndedTimedEvents.Add(eventId);
            }
        }
    }

    public class FlurryEvent
    {
        public FlurryEvent(string id, IDictionary<string, string> parameters, bool timed)
        {
            Id = id;
            Parameters = parameters;
            Timed = timed;
        }

        public string Id { get; }

        public IDictionary<string, string> Parameters { get; }

        public bool Timed { get; }
    }
}
