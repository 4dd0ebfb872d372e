using System.Collections.Generic;
using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Utilities
{
    /// <summary>
    /// A related app: its name, icon URL, and the URL schemes and app links by platform ("android").
    /// </summary>
    public class AppInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image")]
        public string ImageSource { get; set; }

        [JsonProperty("schemas")]
        public Dictionary<string, string> Schemas { get; set; }

        [JsonProperty("app_links")]
        public Dictionary<string, string> AppLinks { get; set; }
    }
}
