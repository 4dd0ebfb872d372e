/*
 * Static helpers that show alerts on the main thread and pass analytics calls on to every
 * registered IAnalyticsService. Each analytics method checks its argument contract first. If
 * Resolver reports no IAnalyticsService registration, it does nothing more; otherwise it calls the
 * same method on each resolved service in turn. PageView builds or extends a property dictionary
 * and sends it through TrackEvent under the event name "PageView".
 */
namespace SOLRANEX.Forms
{
    using SOLRANEX.Core.IOC;
    using SOLRANEX.Core.Services.Analytics;
    using SOLRANEX.Core.Validation;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;

    public class SOLRANEXApplication : Application
    {
        /// <summary>
        /// Queues the alert on the main thread and returns at once, before the alert is shown.
        /// </summary>
        public static void DisplayAlert(string title, string message, string cancel)
        {
            Device.BeginInvokeOnMainThread(async delegate {
                await Application.Current.MainPage.DisplayAlert(title, message, cancel);
            });
        }

        /// <summary>
        /// The bool telling whether accept or cancel was chosen is awaited inside the delegate but
        /// never reaches the caller.
        /// </summary>
        public static void DisplayAlert(string title, string message, string accept, string cancel)
        {
            Device.BeginInvokeOnMainThread(async delegate {
                await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
            });
        }

        public static void EndTimedEvent(string id)
        {
            // A null or empty id is rejected even when no analytics service is registered.
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(id), "id cannot be null or empty.");
            // The registration check means ResolveAll is only called when at least one analytics
            // service is registered.
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.EndTimedEvent(id);
                }
            }
        }

        /// <summary>
        /// There is no argument check here, so a null exception is handed to each service as it is.
        /// </summary>
        public static void LogException(Exception exception)
        {
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.LogException(exception);
                }
            }
        }

        public static void LogException(Exception exception, string message)
        {
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.LogException(exception, message);
                }
            }
        }

        public static void PageView(string page)
        {
            // For example, PageView("Home") becomes TrackEvent("PageView", {"Page": "Home"}).
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(page), "page cannot be null or empty.");
            Dictionary<string, string> dictionary = new Dictionary<string, string> {
                { "Page", page }
            };
            Dictionary<string, string> properties = dictionary;
            TrackEvent("PageView", properties);
        }

        public static void PageView(string page, Dictionary<string, string> properties)
        {
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(page), "page cannot be null or empty.");
            // Writes into the caller's own dictionary and overwrites any existing "Page" entry. A
            // null dictionary fails here, before TrackEvent's null check runs.
            properties["Page"] = page;
            TrackEvent("PageView", properties);
        }

        public static void TrackEvent(string id)
        {
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(id), "id cannot be null or empty.");
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.TrackEvent(id);
                }
            }
        }

        public static void TrackEvent(string id, Dictionary<string, string> properties)
        {
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(id), "id cannot be null or empty.");
            // An empty dictionary passes; only null is rejected.
            SOLRANEXContract.Requires<ArgumentNullException>((properties != null), "properties cannot be null.");
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.TrackEvent(id, properties);
                }
            }
        }

        public static void TrackTimedEvent(string id)
        {
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(id), "id cannot be null or empty.");
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.TrackTimedEvent(id);
                }
            }
        }

        public static void TrackTimedEvent(string id, Dictionary<string, string> properties)
        {
            SOLRANEXContract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(id), "id cannot be null or empty.");
            // As in TrackEvent, only a null dictionary is rejected, not an empty one.
            SOLRANEXContract.Requires<ArgumentNullException>((properties != null), "properties cannot be null.");
            if (Resolver.IsRegistered<IAnalyticsService>())
            {
                foreach (IAnalyticsService service in Resolver.ResolveAll<IAnalyticsService>())
                {
                    service.TrackTimedEvent(id, properties);
                }
            }
        }
    }
}
