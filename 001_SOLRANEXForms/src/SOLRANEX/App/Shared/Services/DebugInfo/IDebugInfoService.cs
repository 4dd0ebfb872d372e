/*
 * Two service contracts: one returns version and build numbers as strings, the other logs error
 * messages and is also an API service.
 */
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.App.Shared.Services.DebugInfo
{
    public interface IDebugInfoService : IService
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }

    public interface IDebugLoggingService : IApiService, IService
    {

        void LogError(string message);
    }
}
