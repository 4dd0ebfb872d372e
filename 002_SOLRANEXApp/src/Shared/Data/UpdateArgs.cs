/*
 * JSON shape for a game update: end and skipped flags, a game id, a plugin name and a map of
 * string properties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SOLRANEX.App.Shared.Data
{
    public class UpdateArgs
    {
        /// <summary>
        /// Properties starts as an empty dictionary, so it is not null when the JSON has no
        /// properties field.
        /// </summary>
        public UpdateArgs()
        {
            Properties = new Dictionary<string, string>();
        }
        [JsonProperty("end")]
        public bool End { get; set; }

        [JsonProperty("gid")]
        public int GameID { get; set; }

        [JsonProperty("skipped")]
        public bool Skipped { get; set; }

        [JsonProperty("plugin")]
        public string Plugin { get; set; }

        [JsonProperty("properties")]
        public Dictionary<string,string> Properties { get; set; }
    }
}
