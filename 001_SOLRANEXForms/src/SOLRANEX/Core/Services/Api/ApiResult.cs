using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLRANEX.Core.Services.Api
{
    /// <summary>
    /// What a service call gives its caller: success and the portal's messages.
    /// </summary>
    public class ApiResult
    {
        public ApiResult(bool isSuccess, IEnumerable<ApiMessage> messages)
        {
            Success = isSuccess;
            Messages = (messages ?? Enumerable.Empty<ApiMessage>()).ToList().AsReadOnly();
        }

        public bool Success { get; }

        /// <summary>
        /// The messages; never null.
        /// </summary>
        public ReadOnlyCollection<ApiMessage> Messages { get; }
    }

    /// <summary>
    /// A service call's result with its data.
    /// </summary>
    public class ApiResult<T> : ApiResult
    {
        public ApiResult(bool isSuccess, IEnumerable<ApiMessage> messages, T data) : base(isSuccess, messages)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
