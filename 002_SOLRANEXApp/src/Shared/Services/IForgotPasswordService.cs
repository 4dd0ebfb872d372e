/*
 * Declares an asynchronous forgot-password request for a username that returns an ApiResult.
 */
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Api;
using System.Threading.Tasks;

namespace SOLRANEX.App.Shared.Services
{
    public interface IForgotPasswordService : IService
    {
        Task<ApiResult> ForgotPasswordCall(string username);
    }
}
