using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Utilities
{
    /// <summary>
    /// An ad: its name, the page it opens (Url, or UrlAlt for the website button) and its image.
    /// </summary>
    public class AdInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("url_alt")]
        public string UrlAlt { get; set; }

        /// <summary>
        /// The image's URL.
        /// </summary>
        [JsonProperty("image")]
        public string Image { get; set; }
    }
}
