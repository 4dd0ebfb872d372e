/*
 * Tests the ACachingService and ALayoutService base classes through small subclasses, and
 * SOLRANEXApplication's analytics calls. Each cache test opens its own database under a GUID-named
 * temp path, so no data is shared between tests. The analytics test lets Resolver.AutoLoad find
 * two recording back ends and checks that one call reaches both of them. The argument tests check
 * which exception type each bad input should raise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Analytics;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Services.Caching;
using SOLRANEX.Forms.Services.Layout;
using Xunit;

namespace SOLRANEX.Tests.Forms
{
    /// <summary>
    /// A caller's caching service: the database lives in a temp file.
    /// </summary>
    public class TempCachingService : ACachingService
    {
        public TempCachingService(string databasePath) : base(databasePath)
        {
        }
    }

    /// <summary>
    /// A caller's layout service whose images are all twice as wide as high.
    /// </summary>
    public class HalfHighLayoutService : ALayoutService
    {
        public HalfHighLayoutService(double heightWidthRatio)
        {
            _Ratio = heightWidthRatio;
        }

        private readonly double _Ratio;

        /// <summary>
        /// The ratio is returned for any filename. With 0.5, WidthHeightRatio gives 2, so an image
        /// is twice as wide as it is high.
        /// </summary>
        public override double HeightWidthRatio(string filename) => _Ratio;

        public override double WidthHeightRatio(string filename) => 1 / _Ratio;
    }

    /// <summary>
    /// Analytics back ends the Resolver finds and registers side by side.
    /// </summary>
    public abstract class RecordingAnalyticsService : SOLRANEX.Core.Services.AService, IAnalyticsService
    {
        /// <summary>
        /// Each IAnalyticsService call appends one short string, so a test can compare the calls
        /// and their order.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public override Type IService => typeof(IAnalyticsService);

        public void EndTimedEvent(string id) => Calls.Add("end " + id);

        public void LogException(Exception exception) => Calls.Add("exception " + exception.Message);

        public void LogException(Exception exception, string message) => Calls.Add("exception " + exception.Message + " " + message);

        public void PauseSession(object obj) => Calls.Add("pause " + obj?.GetType().Name);

        public void ResumeSession(object obj) => Calls.Add("resume " + obj?.GetType().Name);

        public void TrackEvent(Properties properties) => Calls.Add("event " + properties.Id);

        public void TrackEvent(string id) => Calls.Add("event " + id);

        /// <summary>
        /// Properties are written as key=value, joined with commas; the routing test expects
        /// PageView("Home") to arrive as id "PageView" with one property Page=Home.
        /// </summary>
        public void TrackEvent(string id, Dictionary<string, string> properties) =>
            Calls.Add("event " + id + " " + string.Join(",", properties.Select(p => p.Key + "=" + p.Value)));

        public void TrackTimedEvent(Properties properties) => Calls.Add("timed " + properties.Id);

        public void TrackTimedEvent(string id) => Calls.Add("timed " + id);

        /// <summary>
        /// Only the number of properties is logged for this overload.
        /// </summary>
        public void TrackTimedEvent(string id, Dictionary<string, string> properties) => Calls.Add("timed " + id + " " + properties.Count);
    }

    /// <summary>
    /// The two empty subclasses are distinct types, so Resolver registers two services; the routing
    /// test expects exactly two.
    /// </summary>
    public class FirstRecordingAnalyticsService : RecordingAnalyticsService
    {
    }

    public class SecondRecordingAnalyticsService : RecordingAnalyticsService
    {
    }

    public class ServicesTests
    {
        public ServicesTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public void ACachingService_SetsGetsRemovesReplacesAndFallsBack()
        {
            // A fresh GUID file name keeps this database apart from every other test run.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var cache = new TempCachingService(path);

            Assert.True(cache.Set("score", new List<int> { 1, 2 }));
            Assert.Equal(new List<int> { 1, 2 }, cache.Get<List<int>>("score"));
            // An absent key returns the given fallback instead of throwing.
            Assert.Equal("none", cache.Get("missing", "none"));

            // Replace only overwrites an existing key: on a missing key it returns false and adds
            // nothing, as the next assert shows.
            Assert.False(cache.Replace("missing", "x"));
            Assert.Equal("none", cache.Get("missing", "none"));
            Assert.True(cache.Replace("score", new List<int> { 3 }));
            Assert.Equal(new List<int> { 3 }, cache.Get<List<int>>("score"));

            Assert.True(cache.Remove("score"));
            // A second Remove of the same key returns false.
            Assert.False(cache.Remove("score"));
            // Once the key is removed, the overload without a fallback gives null.
            Assert.Null(cache.Get<List<int>>("score"));
        }

        [Fact]
        public async Task ACachingService_AsyncAddReplacesAndGetAllLeavesMissingKeysOut()
        {
            var cache = new TempCachingService(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));

            Assert.True(await cache.AddAsync("name", "ann"));
            // Unlike Replace, AddAsync on an existing key succeeds and overwrites the value.
            Assert.True(await cache.AddAsync("name", "bob"));
            Assert.Equal("bob", await cache.GetAsync<string>("name"));
            // GetAllAsync leaves out missing keys instead of mapping them to null.
            Assert.Equal(new Dictionary<string, string> { ["name"] = "bob" }, await cache.GetAllAsync<string>(new[] { "name", "missing" }));
        }

        [Fact]
        public void ACachingService_GivesTheFallbackForABlobOfAnotherType()
        {
            var cache = new TempCachingService(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            cache.Set("MusicToggle", "not a bool");

            // The stored blob is a string, so reading it as a bool gives the fallback (true)
            // instead of failing.
            Assert.True(cache.Get("MusicToggle", true));
        }

        [Fact]
        public void ALayoutService_ScalesVirtualUnitsToTheParent()
        {
            var layout = new HalfHighLayoutService(0.5);

            // Every expected value here fits 1000 virtual units spanning the parent. For example,
            // 500 units of 360 is 180 wide, and the 0.5 ratio halves that to 90 high.
            Assert.Equal(90, layout.GetHeight("logo.png", 500, 360));
            Assert.Equal(160, layout.GetHeight(250, 640));
            Assert.Equal(320, layout.GetWidth("logo.png", 250, 640));
            Assert.Equal(500, layout.GetWidth(180, 360));
            // A negative size with no parent gives 0, while the three-argument call throws.
            Assert.Equal(0, layout.GetHeight("logo.png", -10));
            // 250 units of 640 is 160 high, so the image is 320 wide; centred in 360, that leaves
            // (360 - 320) / 2 = 20.
            Assert.Equal(20, layout.XOffset("logo.png", 250, 640, 360));
            Assert.Equal(90, layout.XOffset(500, 360));
            // 250 units of 640 is 160 high, so centring leaves (640 - 160) / 2 = 240, and the
            // 50-unit offset adds 32 (50 of 1000 times 640), giving 272.
            Assert.Equal(272, layout.YOffset(250, 640, 50));
            // 250 units of 640 is 160 high; at a width/height ratio of 1.5 it is 240 wide, so
            // centring in 360 leaves 60.
            Assert.Equal(60, layout.XOffsetHeight(1.5, 250, 360, 640));
        }

        [Theory]
        [InlineData("filename")]
        [InlineData("requested")]
        [InlineData("parent")]
        [InlineData("offset")]
        public void ALayoutService_RejectsArgumentsOutsideItsContract(string wrong)
        {
            var layout = new HalfHighLayoutService(0.5);
            switch (wrong)
            {
                case "filename":
                    // A blank filename raises ArgumentException, not the out-of-range type the
                    // other cases expect.
                    Assert.Throws<ArgumentException>(() => layout.GetHeight(" ", 100));
                    break;
                case "requested":
                    Assert.Throws<ArgumentOutOfRangeException>(() => layout.GetHeight("logo.png", -1, 360));
                    break;
                case "parent":
                    // A parent size of 0 is out of range.
                    Assert.Throws<ArgumentOutOfRangeException>(() => layout.XOffset(100, 0));
                    break;
                case "offset":
                    Assert.Throws<ArgumentOutOfRangeException>(() => layout.XOffsetHeight(1, 100, 360, 640, -1));
                    break;
            }
        }

        [Fact]
        public void SOLRANEXApplication_RoutesToEveryRegisteredAnalyticsService()
        {
            // AutoLoad registers the two recording back ends; OfType drops any other
            // IAnalyticsService that AutoLoad also registers.
            Resolver.AutoLoad();
            var services = Resolver.ResolveAll<IAnalyticsService>().OfType<RecordingAnalyticsService>().ToList();

            SOLRANEXApplication.PageView("Home");
            SOLRANEXApplication.TrackTimedEvent("Game");
            SOLRANEXApplication.EndTimedEvent("Game");
            SOLRANEXApplication.LogException(new InvalidOperationException("boom"), "while playing");

            Assert.Equal(2, services.Count);
            foreach (var service in services)
            {
                // Every back end must receive the same four calls in the same order.
                Assert.Equal(new[] { "event PageView Page=Home", "timed Game", "end Game", "exception boom while playing" }, service.Calls);
            }
        }

        [Theory]
        [InlineData("TrackEvent")]
        [InlineData("TrackEventProperties")]
        [InlineData("PageView")]
        [InlineData("EndTimedEvent")]
        [InlineData("TrackTimedEventProperties")]
        public void SOLRANEXApplication_RejectsMissingIdsAndProperties(string call)
        {
            // The default arm covers "TrackTimedEventProperties". Note that the empty string id in
            // the "TrackEvent" case is also expected to raise ArgumentNullException.
            Action act = call switch
            {
                "TrackEvent" => () => SOLRANEXApplication.TrackEvent(""),
                "TrackEventProperties" => () => SOLRANEXApplication.TrackEvent("id", null),
                "PageView" => () => SOLRANEXApplication.PageView(null),
                "EndTimedEvent" => () => SOLRANEXApplication.EndTimedEvent(null),
                _ => () => SOLRANEXApplication.TrackTimedEvent("id", null),
            };

            Assert.Throws<ArgumentNullException>(act);
        }
    }
}
