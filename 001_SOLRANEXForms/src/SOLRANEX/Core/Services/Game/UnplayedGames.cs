using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Game
{
    /// <summary>
    /// The player's unplayed games: how many, and the id of the oldest (0 when none).
    /// </summary>
    public class UnplayedGames
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("oldest")]
        public int Oldest { get; set; }
    }
}
