/*
 * Wraps the utilities/ad and utilities/apps GET calls, turning answers other than 200 into null or
 * a failed result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.Core.Services.Utilities
{
    /// <summary>
    /// Calls utilities/ad and utilities/apps.
    /// </summary>
    public class UtilitiesService : AApiService, IUtilitiesService
    {
        public override Type IService => typeof(IUtilitiesService);

        public async Task<AdInfo> Ad(string placement)
        {
            var response = await GetAsync<AdInfo>("utilities/ad", new Dictionary<string, string> { { "placement", placement } });
            // A 200 answer whose body had no data also gives null.
            return response.StatusCode == 200 ? response.Data : null;
        }

        public async Task<ApiResult<List<AppInfo>>> Apps(string category)
        {
            var response = await GetAsync<List<AppInfo>>("utilities/apps", new Dictionary<string, string> { { "category", category } });
            // A missing list is replaced by an empty one, so callers can enumerate Data even on
            // failure.
            return new ApiResult<List<AppInfo>>(response.StatusCode == 200, response.Messages, response.Data ?? new List<AppInfo>());
        }
    }
}
