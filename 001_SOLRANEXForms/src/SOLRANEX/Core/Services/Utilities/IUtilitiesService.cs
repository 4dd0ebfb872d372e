using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.Core.Services.Utilities
{
    /// <summary>
    /// The portal's ads and related apps.
    /// </summary>
    public interface IUtilitiesService : IService
    {
        /// <summary>
        /// The ad of the placement ("AppBanner", "General"), or null when there is none.
        /// </summary>
        Task<AdInfo> Ad(string placement);

        /// <summary>
        /// The related apps of the category; Data is never null.
        /// </summary>
        Task<ApiResult<List<AppInfo>>> Apps(string category);
    }
}
