using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Application;
using Xunit;

namespace SOLRANEX.Tests.Core
{
    public class ApiServiceTests
    {
        /// <summary>
        /// Exposes the protected GetAsync and PostAsync so the tests can call them; IService names
        /// the class itself.
        /// </summary>
        public class ProbeApiService : AApiService
        {
            public override Type IService => typeof(ProbeApiService);

            public Task<ApiResponse<Dictionary<string, int>>> Get(string path, Dictionary<string, string> query) => GetAsync<Dictionary<string, int>>(path, query);

            public Task<ApiResponse> Post(string path, Dictionary<string, string> form) => PostAsync(path, form);
        }

        private class Seen
        {
            /// <summary>
            /// Filled from the single request the listener saw; Authorization stays null when the
            /// request had no such header.
            /// </summary>
            public string Method, Path, Query, UserAgent, Authorization, Body;
        }

        /// <summary>
        /// Binding to port 0 lets the system pick a free port, which is then released so the test
        /// server or the no-server test can use that number.
        /// </summary>
        private static int _FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Points the app at a one-request server on 127.0.0.1 answering status and json.
        /// </summary>
        private static async Task<Seen> _Serve(int status, string json, Func<ProbeApiService, Task> call)
        {
            var port = _FreePort();
            // AutoLoad fills the Resolver before the settings service is fetched and changed.
            Resolver.AutoLoad();
            // The trailing slash on ApiUrl lets a relative path such as games/unplayed land under
            // /api.php/, as the path check below expects.
            Resolver.Resolve<IApplicationService>().SetValue("ApiUrl", $"http://127.0.0.1:{port}/api.php/").SetValue("User-Agent", "Wildtime");
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // The server side runs on its own task so it can wait for the request while the
                // call below sends it.
                var serve = Task.Run(async () =>
                {
                    var ctx = await listener.GetContextAsync();
                    var seen = new Seen
                    {
                        Method = ctx.Request.HttpMethod,
                        Path = ctx.Request.Url.AbsolutePath,
                        Query = ctx.Request.Url.Query,
                        UserAgent = ctx.Request.UserAgent,
                        Authorization = ctx.Request.Headers["Authorization"],
                        Body = new StreamReader(ctx.Request.InputStream).ReadToEnd()
                    };
                    var bytes = Encoding.UTF8.GetBytes(json);
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response completes it, which lets the client's call return.
                    ctx.Response.Close();
                    return seen;
                });
                // The call is awaited first, and the server has answered it by the time it
                // returns, so awaiting serve only collects what the server saw.
                await call(new ProbeApiService());
                return await serve;
            }
        }

        [Fact]
        public async Task GetAsync_SendsUserAgentTokenAndQuery_AndReadsMessagesAndData()
        {
            ApiResponse<Dictionary<string, int>> response = null;
            // The token is static and shared by every AApiService, so it is set for this test only
            // and cleared in finally.
            AApiService.AuthToken = "tok123";
            try
            {
                var seen = await _Serve(200, "{\"messages\":[{\"type\":\"Info\",\"message\":\"ok\"}],\"data\":{\"count\":2,\"oldest\":7}}",
                    async s => response = await s.Get("games/unplayed", new Dictionary<string, string> { { "project", "wild time" } }));

                // The space in the query value is sent percent-encoded as %20.
                Assert.Equal(("GET", "/api.php/games/unplayed", "?project=wild%20time"), (seen.Method, seen.Path, seen.Query));
                Assert.Equal(("Wildtime", "Bearer tok123"), (seen.UserAgent, seen.Authorization));
            }
            finally
            {
                AApiService.AuthToken = null;
            }
            // The checks on the answer come after the finally block, so the token is cleared
            // before any of them can fail.
            Assert.Equal(200, response.StatusCode);
            Assert.Equal(("Info", "ok"), (response.Messages[0].Type, response.Messages[0].Message));
            Assert.Equal(7, response.Data["oldest"]);
        }

        [Fact]
        public async Task PostAsync_SendsTheFormWithoutToken_AndReadsAnErrorAnswer()
        {
            ApiResponse response = null;

            var seen = await _Serve(401, "{\"messages\":[{\"type\":\"Error\",\"message\":\"The email address or password you entered is incorrect.\"}],\"data\":null}",
                async s => response = await s.Post("user/login", new Dictionary<string, string> { { "username", "a@b.c" }, { "password", "x y" } }));

            // The form body encodes spaces as + and @ as %40, and no Authorization header is sent.
            Assert.Equal(("POST", "username=a%40b.c&password=x+y", null), (seen.Method, seen.Body, seen.Authorization));
            // A 401 comes back as a response carrying its status and messages, not as an
            // exception.
            Assert.Equal(401, response.StatusCode);
            Assert.Equal("Error", Assert.Single(response.Messages).Type);
        }

        [Fact]
        public async Task PostAsync_GivesStatusZeroAndAnErrorMessage_WhenNoServerAnswers()
        {
            Resolver.AutoLoad();
            // A fresh free port that no listener is started on.
            Resolver.Resolve<IApplicationService>().SetValue("ApiUrl", $"http://127.0.0.1:{_FreePort()}/api.php/");

            var response = await new ProbeApiService().Post("system/logerror", new Dictionary<string, string> { { "message", "m" } });

            // With no answer at all, the service reports status 0 and one Error message instead of
            // throwing.
            Assert.Equal(0, response.StatusCode);
            Assert.Equal("Error", Assert.Single(response.Messages).Type);
        }
    }
}
