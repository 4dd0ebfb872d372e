using System.Collections.Generic;

namespace SOLRANEX.Core.Services.Api
{
    /// <summary>
    /// A portal answer: its HTTP status (0 when no answer came) and messages.
    /// </summary>
    public class ApiResponse
    {
        public int StatusCode { get; set; }

        /// <summary>
        /// The answer's messages; never null.
        /// </summary>
        public List<ApiMessage> Messages { get; set; } = new List<ApiMessage>();
    }

    /// <summary>
    /// A portal answer with its data (default when the answer has none).
    /// </summary>
    public class ApiResponse<T> : ApiResponse
    {
        public T Data { get; set; }
    }
}
