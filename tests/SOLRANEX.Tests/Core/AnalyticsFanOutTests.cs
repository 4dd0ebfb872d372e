using System;
using System.Collections.Generic;
using System.Linq;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Analytics;
using SOLRANEX.Forms;
using Xunit;

namespace SOLRANEX.Tests.Core
{
    public class AnalyticsFanOutTests
    {
        public static readonly List<string> Tracked = new List<string>();

        public class FirstAnalyticsProbe : AService, IAnalyticsService
        {
            public override Type IService => typeof(IAnalyticsService);
            public void EndTimedEvent(string id) { }
            public void LogException(Exception exception) { }
            public void LogException(Exception exception, string message) { }
            public void PauseSession(object obj) { }
            public void ResumeSession(object obj) { }
            public void TrackEvent(Properties properties) => Tracked.Add($"{GetType().Name}:{properties.Id}:{string.Join(",", properties.Values.Select(v => v.Key + "=" + v.Value))}");
            public void TrackEvent(string id) => TrackEvent(new Properties(id));
            public void TrackEvent(string id, Dictionary<string, string> properties) => TrackEvent(new Properties(id, properties));
            public void TrackTimedEvent(Properties properties) { }
            public void TrackTimedEvent(string id) { }
            public void TrackTimedEvent(string id, Dictionary<string, string> properties) { }
        }

        public class SecondAnalyticsProbe : FirstAnalyticsProbe
        {
        }

        [Fact]
        public void PageView_ReachesEveryRegisteredAnalyticsService()
        {
            Resolver.AutoLoad();
            Tracked.Clear();

            SOLRANEXApplication.PageView("Home");

            Assert.Equal(new[] { "FirstAnalyticsProbe:PageView:Page=Home", "SecondAnalyticsProbe:PageView:Page=Home" }, Tracked);
        }
    }
}
