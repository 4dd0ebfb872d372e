using System.Collections.Generic;

namespace SOLRANEX.Core.Services.Analytics
{
    /// <summary>
    /// An analytics event: its id and its values.
    /// </summary>
    public class Properties
    {
        public Properties(string id) : this(id, null)
        {
        }

        public Properties(string id, Dictionary<string, string> values)
        {
            Id = id;
            Values = values ?? new Dictionary<string, string>();
        }

        public string Id { get; }

        /// <summary>
        /// The event's values; never null.
        /// </summary>
        public Dictionary<string, string> Values { get; }
    }
}
