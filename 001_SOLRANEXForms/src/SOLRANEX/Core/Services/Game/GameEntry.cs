using Newtonsoft.Json;
using SOLRANEX.Core.Services.Game.InteractiveGames;

namespace SOLRANEX.Core.Services.Game
{
    /// <summary>
    /// An accepted entry: the game it earned.
    /// </summary>
    public class GameEntry
    {
        [JsonProperty("game")]
        public InteractiveGame Game { get; set; }
    }
}
