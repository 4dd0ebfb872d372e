/*
 * Fetches one content piece from the portal through a GET whose only query value is the alias.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.Core.Services.Content
{
    /// <summary>
    /// Fetches content through content/fetch.
    /// </summary>
    public class ContentService : AApiService, IContentService
    {
        public override Type IService => typeof(IContentService);

        public async Task<ContentItem> Fetch(string alias)
        {
            var response = await GetAsync<ContentItem>("content/fetch", new Dictionary<string, string> { { "alias", alias } });
            // Any status other than 200, including 0 when no answer came, gives null, and the
            // portal's messages are dropped.
            return response.StatusCode == 200 ? response.Data : null;
        }
    }
}
