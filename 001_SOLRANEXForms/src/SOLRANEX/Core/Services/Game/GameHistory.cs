using System.Collections.Generic;
using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Game
{
    /// <summary>
    /// The player's played games, newest first; Notice is a sentence when there are none yet.
    /// </summary>
    public class GameHistory
    {
        [JsonProperty("notice")]
        public string Notice { get; set; }

        /// <summary>
        /// The played games; never null.
        /// </summary>
        [JsonProperty("items")]
        public List<GameHistoryItem> Items { get; set; } = new List<GameHistoryItem>();
    }

    /// <summary>
    /// A played game: its date, game number, result and the coupon it won, if any.
    /// </summary>
    public class GameHistoryItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("game")]
        public string Game { get; set; }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("coupon")]
        public Coupon Coupon { get; set; }
    }

    /// <summary>
    /// A prize coupon; CouponPage binds Value, Code1, Code2 and IsValid.
    /// </summary>
    public class Coupon
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// The code as the portal gives it, e.g. "48213-90577".
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// The code's part before the dash.
        /// </summary>
        [JsonIgnore]
        public string Code1 => Code?.Split('-')[0];

        /// <summary>
        /// The code's part after the dash (empty when it has none).
        /// </summary>
        [JsonIgnore]
        public string Code2 => Code != null && Code.Contains("-") ? Code.Substring(Code.IndexOf('-') + 1) : string.Empty;

        [JsonIgnore]
        public bool IsValid => !string.IsNullOrEmpty(Value) && !string.IsNullOrEmpty(Code);
    }
}
