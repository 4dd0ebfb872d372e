/*
 * Wraps three backend calls: a throttle check, a game-number check and a content lookup by alias.
 * Each call turns the raw response into a simple result for its callers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Support;

using SOLRANEX.App.Shared.Data;


namespace SOLRANEX.App.Shared.Services
{
    public class MIService : AApiService, IMIService
    {
        public override Type IService => typeof(IMIService);

        public async Task<ApiResult<JObject>> CheckThrottle()
        {
            // Success here depends only on whether data came back, not on the status code.
            var response = await base.GetAsync<JObject>("utilities/checkthrottle");


            return new ApiResult<JObject>(
                isSuccess: response.Data != null,
                messages: response.Messages,
                data: response.Data);
        }

        public async Task<ApiResult<JObject>> CheckGameNumber(string gameNum)
        {
            // The project field is always sent as the fixed string "1".
            var data = new Dictionary<string, string>
            {
                { "gamenum", gameNum },
                { "project", 1.ToString() },
            };
            var response = await base.PostAsync<JObject>("game/isgamevalid", data);


            return new ApiResult<JObject>(
                isSuccess: response.StatusCode == 200,
                messages: response.Messages,
                data: response.Data);
        }

        public async Task<String> GetContent(string aliasName)
        {
            var query = new Dictionary<string, string> { { "alias", aliasName } };
            var response = await this.GetAsync<ContentResponse>("content/fetch", query);

            // Any response other than 200 yields an empty string rather than null, so callers
            // always get a string back.
            return response.StatusCode == 200 ? response.Data.Content : "";
        }
    }
}
