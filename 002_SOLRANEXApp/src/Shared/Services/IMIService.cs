using Newtonsoft.Json.Linq;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Api;
using System.Threading.Tasks;

namespace SOLRANEX.App.Shared.Services
{
    /// <summary>
    /// All calls are asynchronous; both throttle checks hand back the raw JSON as a JObject and
    /// leave reading its fields to the caller.
    /// </summary>
    public interface IMIService : IService
    {
        /// <summary>
        /// Checks if the user entry is throttled because of attempts
        /// </summary>
        Task<ApiResult<JObject>> CheckThrottle();

        /// <summary>
        /// Checks if the game number entered by the user is throttled
        /// </summary>
        /// <param name="gameNum">Game Number</param>
        Task<ApiResult<JObject>> CheckGameNumber(string gameNum);

        /// <summary>
        /// Fetches HTML from a given URL
        /// </summary>
        /// <param name="aliasName">URL alias name mapping to the full URL</param>
        /// <returns>Response in string format</returns>
        Task<string> GetContent(string aliasName);
    }
}
