using Newtonsoft.Json;
using SOLRANEX.Core.Services.Game.InteractiveGames;

namespace SOLRANEX.Core.Services.Game
{
    /// <summary>
    /// The answer of <see cref="IGamesService.Next"/>: the next unplayed game, or null when none is left.
    /// </summary>
    public class NextGame
    {
        [JsonProperty("next")]
        public InteractiveGame Next { get; set; }
    }
}
