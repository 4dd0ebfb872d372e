using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Game.InteractiveGames
{
    /// <summary>
    /// A game the portal hands out to be played (fun games have Id 0).
    /// </summary>
    public class InteractiveGame
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("project")]
        public string Project { get; set; }

        /// <summary>
        /// The game number, e.g. "343".
        /// </summary>
        [JsonProperty("plugin")]
        public string Plugin { get; set; }

        [JsonProperty("fun")]
        public bool Fun { get; set; }

        /// <summary>
        /// The prize text; empty for no prize.
        /// </summary>
        [JsonProperty("prize")]
        public string Prize { get; set; }

        /// <summary>
        /// The game as the JSON object the game page's start call takes.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
