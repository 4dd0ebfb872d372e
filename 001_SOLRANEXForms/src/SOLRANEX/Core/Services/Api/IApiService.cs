namespace SOLRANEX.Core.Services.Api
{
    /// <summary>
    /// A service that calls the portal API.
    /// </summary>
    public interface IApiService : IService
    {
    }
}
