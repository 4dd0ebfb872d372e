/*
 * Extends the API service contract with an asynchronous password reset for a username that returns
 * an ApiResult.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Api;



namespace SOLRANEX.App.Shared.Services.Ixtavan
{
    public interface IIxtavanService : IApiService, IService
    {
        Task<ApiResult> ResetPassword(string username);
    }
}
