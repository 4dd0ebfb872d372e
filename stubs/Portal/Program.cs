// Stand-in for the lottery portal (the game's server; not a rebuild): a Kestrel minimal API on 127.0.0.1 that
// answers the app <-> portal API contract (api.php/..., the pages and the ad images; README, Stand-ins) from its
// seed file and its state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Portal;

var app = PortalServer.Build(args, null, null);
app.Start();
Console.WriteLine("Portal stand-in listening on " + string.Join(", ", app.Urls));
app.WaitForShutdown();

namespace Portal
{
    /// <summary>Starts and stops the portal stand-in (used by `dotnet run` and by tests in-process).</summary>
    public static class PortalServer
    {
        /// <summary>
        /// Starts the portal on <paramref name="url"/> (e.g. http://127.0.0.1:0 for a free port; read the bound
        /// address from app.Urls). seedPath defaults to seed.json beside the assembly; sessionLifetime (seconds)
        /// overrides the seed's, as the environment variable PORTAL_SESSION_LIFETIME does.
        /// </summary>
        public static WebApplication Start(string url, string seedPath = null, int? sessionLifetime = null)
        {
            var app = Build(new[] { "--urls", url }, seedPath, sessionLifetime);
            app.Start();
            return app;
        }

        /// <summary>The portal's state (players, games, logged errors) for tests to look into.</summary>
        public static PortalState State(WebApplication app) => app.Services.GetRequiredService<PortalState>();

        /// <summary>The bound base URL with a trailing slash, e.g. http://127.0.0.1:41234/.</summary>
        public static string BaseUrl(WebApplication app) => app.Urls.First().TrimEnd('/') + "/";

        public static void Stop(WebApplication app)
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        public static WebApplication Build(string[] args, string seedPath, int? sessionLifetime)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (sessionLifetime == null && int.TryParse(Environment.GetEnvironmentVariable("PORTAL_SESSION_LIFETIME"), out var life))
                sessionLifetime = life;
            var state = new PortalState(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), sessionLifetime);
            builder.Services.AddSingleton(state);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1));
            var app = builder.Build();
            app.Map("/api.php/{**path}", (HttpContext ctx, string path) => Api(ctx, path ?? "", state));
            app.MapGet("/mcontent.html", (string a) => state.Content[a ?? ""] is JsonNode c
                ? Page(a, c.ToString()) : Results.NotFound());
            app.MapGet("/mgame.html", (string g, string music, string sound) => state.Games.Contains(g ?? "")
                ? Page("Wild Time " + g, $"<h1>Wild Time {WebUtility.HtmlEncode(g)}</h1><p>music={WebUtility.HtmlEncode(music)} sound={WebUtility.HtmlEncode(sound)}</p><div id=\"game\"></div>")
                : Results.NotFound());
            app.MapGet("/mcoupons.html", (int? u) =>
            {
                lock (state.Sync)
                {
                    var player = state.Players.FirstOrDefault(p => p.Id == u);
                    if (player == null) return Results.NotFound();
                    var rows = player.Games.Where(g => g.Played && g.Coupon != null)
                        .Select(g => $"<li>{WebUtility.HtmlEncode(g.Prize)} <b>{g.Coupon}</b> ({g.PlayedOn:yyyy-MM-dd})</li>");
                    return Page("Coupons", "<h1>Your Coupons</h1>" + (rows.Any() ? "<ul>" + string.Concat(rows) + "</ul>" : "<p>You have no coupons.</p>"));
                }
            });
            app.MapGet("/ads/{name}.png", (string name) =>
                state.Ads.Any(a => (string)a.Value["name"] == name) || state.Apps.Any(c => c.Value.AsArray().Any(x => (string)x["image"] == name))
                    ? Results.Bytes(Png(name), "image/png") : Results.NotFound());
            return app;
        }

        private static IResult Page(string title, string body) =>
            Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head><body>{body}</body></html>", "text/html");

        private static IResult Answer(int status, JsonNode data, params (string Type, string Message)[] messages)
        {
            var list = new JsonArray(messages.Select(m => (JsonNode)new JsonObject { ["type"] = m.Type, ["message"] = m.Message }).ToArray());
            return Results.Json(new JsonObject { ["messages"] = list, ["data"] = data }, statusCode: status);
        }

        private const string Locked = "Your account has been locked. <a href=\"#\">account locked</a>";

        private static async Task<IResult> Api(HttpContext ctx, string path, PortalState s)
        {
            var req = ctx.Request;
            var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
            string Arg(string name) => form != null && form.ContainsKey(name) ? form[name].ToString() : req.Query.ContainsKey(name) ? req.Query[name].ToString() : null;
            var auth = req.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : null;
            var baseUrl = $"{req.Scheme}://{req.Host}/";
            bool post = HttpMethods.IsPost(req.Method);
            var unauthorized = Answer(401, null, ("Error", "Please sign in."));

            lock (s.Sync)
            {
                var player = s.PlayerOf(token);
                switch (post ? "POST " + path : "GET " + path)
                {
                    case "POST user/login":
                    {
                        string user = Arg("username"), password = Arg("password");
                        if (string.IsNullOrWhiteSpace(user) || string.IsNullOrEmpty(password))
                            return Answer(400, null, ("Error", "Please enter your email address and password."));
                        var p = s.Find(user.Trim());
                        if (p == null || p.Password != password)
                            return Answer(401, null, ("Error", "The email address or password you entered is incorrect."));
                        return Answer(200, new JsonObject
                        {
                            ["token"] = s.Login(p),
                            ["user"] = new JsonObject
                            {
                                ["id"] = p.Id, ["email"] = p.Email,
                                ["profile"] = new JsonObject { ["first"] = p.First, ["last"] = p.Last, ["ng_id"] = p.NgId }
                            },
                            ["session"] = new JsonObject { ["lifetime"] = s.Lifetime, ["warning"] = s.Warning }
                        }, ("Success", "Welcome back, " + p.First + "."));
                    }
                    case "POST user/logout":
                        s.Logout(token);
                        return Answer(200, null, ("Success", "You have been signed out."));
                    case "POST session/keepalive":
                        if (player == null) return Answer(401, null, ("Error", "Your session has ended."));
                        s.KeepAlive(token);
                        return Answer(200, new JsonObject { ["lifetime"] = s.Lifetime });
                    case "POST user/forgot":
                    case "POST id/reset_password":
                    {
                        var value = Arg(path == "user/forgot" ? "email" : "username") ?? "";
                        var p = string.IsNullOrWhiteSpace(value) ? null : s.Find(value.Trim());
                        return p != null
                            ? Answer(200, null, ("Success", $"A link to reset your password has been sent to {p.Email}."))
                            : Answer(404, null, ("Error", $"We could not find an account for {value}."));
                    }
                    case "POST game/isgamevalid":
                        return Answer(200, new JsonObject { ["game"] = s.Games.Contains(Arg("gamenum") ?? "") ? "1" : "0" });
                    case "GET utilities/checkthrottle":
                        if (player == null) return unauthorized;
                        return Answer(200, new JsonObject { ["throttle"] = player.Locked ? "1" : "0" });
                    case "POST games/submit":
                    {
                        if (player == null) return unauthorized;
                        if (player.Locked) return Answer(403, null, ("Error", Locked));
                        var game = s.Submit(player, Arg("gamenum"), Arg("code"));
                        if (game == null)
                        {
                            if (++player.InvalidEntries < 3)
                                return Answer(400, null, ("Error", "The entry code or game number you entered is not valid."));
                            player.Locked = true;
                            return Answer(403, null, ("Error", Locked));
                        }
                        player.InvalidEntries = 0;
                        return Answer(200, new JsonObject { ["game"] = PortalState.GameJson(game) },
                            ("Success", "Your entry was accepted. You have earned 1 bonus play."));
                    }
                    case "GET games/unplayed":
                    {
                        if (player == null) return unauthorized;
                        var unplayed = player.Games.Where(g => !g.Played).ToList();
                        return Answer(200, new JsonObject { ["count"] = unplayed.Count, ["oldest"] = unplayed.Count > 0 ? unplayed[0].Id : 0 });
                    }
                    case "POST games/fun":
                    {
                        var plugin = (Arg("games") ?? "").Split(',').Select(g => g.Trim()).FirstOrDefault(s.Games.Contains);
                        if (plugin == null) return Answer(400, null, ("Error", "There is no fun game for these game numbers."));
                        return Answer(200, new JsonObject
                        {
                            ["id"] = 0, ["project"] = "wildtime", ["plugin"] = plugin, ["fun"] = true, ["prize"] = PortalState.PrizeOf(s.NextFun())
                        });
                    }
                    case "GET games/replay":
                    {
                        if (player == null) return unauthorized;
                        var game = player.Games.FirstOrDefault(g => g.Id.ToString() == Arg("id"));
                        return game != null ? Answer(200, PortalState.GameJson(game)) : Answer(404, null, ("Error", "This game could not be found."));
                    }
                    case "POST games/next":
                    {
                        if (player == null) return unauthorized;
                        var games = Arg("games")?.Split(',').Select(g => g.Trim()).ToList();
                        var next = player.Games.FirstOrDefault(g => !g.Played && g.Id.ToString() != Arg("id") && (games == null || games.Contains(g.Plugin)));
                        return Answer(200, new JsonObject { ["next"] = next == null ? null : PortalState.GameJson(next) });
                    }
                    case "POST games/update":
                    {
                        var gid = Arg("gid") ?? "0";
                        if (gid == "0") return Answer(200, null);
                        if (player == null) return unauthorized;
                        var game = player.Games.FirstOrDefault(g => g.Id.ToString() == gid);
                        if (game == null) return Answer(404, null, ("Error", "This game could not be found."));
                        if (string.Equals(Arg("end"), "true", StringComparison.OrdinalIgnoreCase) || Arg("end") == "1")
                        {
                            if (!game.Played) game.PlayedOn = DateTime.Now;
                            game.Played = true;
                        }
                        return Answer(200, null);
                    }
                    case "GET games/history":
                    {
                        if (player == null) return unauthorized;
                        var items = player.Games.Where(g => g.Played).OrderByDescending(g => g.PlayedOn).Select(g => (JsonNode)new JsonObject
                        {
                            ["id"] = g.Id, ["date"] = g.PlayedOn.ToString("yyyy-MM-dd"), ["game"] = g.Plugin, ["result"] = g.Prize,
                            ["coupon"] = g.Coupon == null ? null : new JsonObject { ["value"] = g.Prize, ["code"] = g.Coupon }
                        }).ToArray();
                        return Answer(200, new JsonObject
                        {
                            ["notice"] = items.Length == 0 ? "You have no game history yet. Enter a code to earn bonus plays." : null,
                            ["items"] = new JsonArray(items)
                        });
                    }
                    case "GET content/fetch":
                    {
                        var alias = Arg("alias") ?? "";
                        var index = s.Content.Select(c => c.Key).ToList().IndexOf(alias);
                        return index < 0 ? Answer(404, null, ("Error", $"No content for {alias}."))
                            : Answer(200, new JsonObject { ["id"] = index + 1, ["content"] = s.Content[alias].ToString() });
                    }
                    case "GET utilities/ad":
                    {
                        var ad = s.Ads[Arg("placement") ?? ""];
                        return ad == null ? Answer(404, null, ("Error", "No ad for this placement."))
                            : Answer(200, new JsonObject
                            {
                                ["name"] = (string)ad["name"], ["url"] = (string)ad["url"], ["url_alt"] = (string)ad["url_alt"],
                                ["image"] = baseUrl + "ads/" + (string)ad["name"] + ".png"
                            });
                    }
                    case "GET utilities/apps":
                    {
                        var apps = s.Apps[Arg("category") ?? ""]?.AsArray() ?? new JsonArray();
                        return Answer(200, new JsonArray(apps.Select(a => (JsonNode)new JsonObject
                        {
                            ["name"] = (string)a["name"], ["image"] = baseUrl + "ads/" + (string)a["image"] + ".png",
                            ["schemas"] = a["schemas"].DeepClone(), ["app_links"] = a["app_links"].DeepClone()
                        }).ToArray()));
                    }
                    case "POST support/feedback":
                    {
                        var empty = new[] { "name", "email", "subject", "message" }.FirstOrDefault(f => string.IsNullOrWhiteSpace(Arg(f)));
                        return empty != null ? Answer(400, null, ("Error", $"Please enter your {empty}."))
                            : Answer(200, null, ("Success", "Thank you for your feedback."));
                    }
                    case "POST mobile/log":
                    {
                        JsonArray events = null;
                        try { events = JsonNode.Parse(Arg("data") ?? "") as JsonArray; } catch (Exception) { }
                        return events != null && events.Count.ToString() == Arg("count")
                            ? Answer(200, null, ("Success", $"{events.Count} events logged."))
                            : Answer(400, null, ("Error", "The log data is not valid."));
                    }
                    case "POST system/logerror":
                        s.LoggedErrors.Add(Arg("message"));
                        Console.Error.WriteLine("Portal logerror: " + Arg("message"));
                        return Answer(200, null, ("Success", "Logged."));
                    default:
                        return Answer(404, null, ("Error", $"Unknown path {req.Method} {path}."));
                }
            }
        }

        /// <summary>A 2x2 PNG (one colour from the name), written with zlib and CRC-32 by hand.</summary>
        private static byte[] Png(string name)
        {
            int hash = name.Aggregate(17, (h, c) => h * 31 + c);
            byte r = (byte)hash, g = (byte)(hash >> 8), b = (byte)(hash >> 16);
            var raw = new MemoryStream();
            for (int y = 0; y < 2; y++) { raw.WriteByte(0); for (int x = 0; x < 2; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); } }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                png.Write(BigEndian((uint)data.Length));
                png.Write(body);
                png.Write(BigEndian(Crc32(body)));
            }
            Chunk("IHDR", BigEndian(2).Concat(BigEndian(2)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk("IDAT", idat.ToArray());
            Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
