/*
 * Abstract analytics base like the Firebase one, with string-id overloads that wrap their
 * arguments in Properties and forward them to abstract Properties methods. It differs by ending
 * timed events itself through the Flurry SDK, so subclasses implement starting timed events but
 * not ending them.
 */
using System;
using System.Collections.Generic;
using Flurry.Analytics;
using SOLRANEX.Core;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Analytics;

namespace SOLRANEX.App.Shared.Services.Analytics
{
	/// <summary>Flurry Analytics Service</summary>
	public abstract class AFlurryAnalyticsService : AService, IAnalyticsService
	{
		#region Methods
		public override Type IService
		{
			get { return typeof(IAnalyticsService); }
		}

		/// <summary>
		/// Passes the id unchanged to FlurryAgent.EndTimedEvent rather than wrapping it in
		/// Properties like the other overloads.
		/// </summary>
		public void EndTimedEvent(string id)
		{
			FlurryAgent.EndTimedEvent(id);
		}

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
