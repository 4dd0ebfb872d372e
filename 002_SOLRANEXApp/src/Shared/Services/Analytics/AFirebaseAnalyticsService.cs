/*
 * Abstract analytics base whose string-id convenience overloads wrap the id, and any property
 * dictionary, into a Properties object and forward it to the abstract Properties overloads.
 * Subclasses supply the actual sending, exception logging, session pause and resume, and the
 * ending of timed events.
 */
using System;
using System.Collections.Generic;
using SOLRANEX.Core;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Analytics;

namespace SOLRANEX.App.Shared.Services.Analytics
{
	/// <summary>Firebase Analytics Service</summary>
	public abstract class AFirebaseAnalyticsService : AService, IAnalyticsService
	{
		#region Methods
		/// <summary>
		/// Reports IAnalyticsService, not the concrete class, as the service contract type.
		/// </summary>
		public override Type IService
		{
			get { return typeof(IAnalyticsService); }
		}

		public abstract void EndTimedEvent(string id);

		public void TrackEvent(string id)
		{
			TrackEvent(new Properties(id));
		}

		public void TrackEvent(string id, Dictionary<string, string> properties)
		{
			TrackEvent(new Properties(id, properties));
		}

		public abstract void LogException(Exception exception);

		public abstract void LogException(Exception ex, string message);

		public abstract void PauseSession(Object obj);

		public abstract void ResumeSession(Object obj);

		/// <summary>
		/// Every TrackEvent overload in this class ends up here.
		/// </summary>
		public abstract void TrackEvent(Properties properties);

		public void TrackTimedEvent(string id)
		{
			TrackTimedEvent(new Properties(id));
		}

		public void TrackTimedEvent(string id, Dictionary<string, string> properties)
		{
			TrackTimedEvent(new Properties(id, properties));
		}

		public abstract void TrackTimedEvent(Properties properties);
		#endregion
	}
}
