using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.User
{
    /// <summary>
    /// A signed-in player as the portal's login answer gives it.
    /// </summary>
    public class User
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Profile values such as "first", "last" and "ng_id"; never null.
        /// </summary>
        [JsonProperty("profile")]
        public Dictionary<string, string> Profile { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The profile value converted to <typeparamref name="T"/>, or default when it is missing.
        /// </summary>
        public T GetProfileItem<T>(string key)
        {
            if (Profile == null || !Profile.TryGetValue(key, out var value) || value == null)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
