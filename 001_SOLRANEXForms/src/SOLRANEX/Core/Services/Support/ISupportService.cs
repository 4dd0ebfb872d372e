using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.Core.Services.Support
{
    /// <summary>
    /// Sends the player's feedback to the portal.
    /// </summary>
    public interface ISupportService : IService
    {
        /// <summary>
        /// Posts the feedback; the messages are the portal's (an empty field is named in an Error).
        /// </summary>
        Task<ApiResult> SubmitFeedback(string name, string email, string subject, string message);
    }
}
