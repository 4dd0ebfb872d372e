using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Content
{
    /// <summary>
    /// A piece of portal content: simple HTML.
    /// </summary>
    public class ContentItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
