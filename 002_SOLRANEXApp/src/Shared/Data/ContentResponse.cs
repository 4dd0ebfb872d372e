/*
 * Maps the JSON fields id and content. JSON nulls are skipped, so the properties keep their
 * defaults.
 */
using Newtonsoft.Json;

namespace SOLRANEX.App.Shared.Data
{
    public class ContentResponse
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)]
        public string Content { get; set; }
    }
}
