/*
 * Contract for the app's mobile event log. Events are recorded with a key, details, optional data
 * and exception, a status flag and a priority, can be read back through All, and Sync reports its
 * outcome as an ApiResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.App.Shared.Services.Mobile
{
    public interface IMobileService : IService
    {
        int SessionID { get; }
        IList<MobileEvent> All();
        /// <summary>
        /// Each overload returns a bool, and status defaults to false and priority to Debug. The
        /// overloads differ only in whether data and an exception come with the details.
        /// </summary>
        bool Log(string eventKey, string details, bool status = false, MobilePriority priority = MobilePriority.Debug);
        bool Log(string eventKey, string details, object data, bool status = false, MobilePriority priority = MobilePriority.Debug);
        bool Log(string eventKey, string details, Exception exception, bool status = false, MobilePriority priority = MobilePriority.Debug);
        bool Log(string eventKey, string details, object data, Exception exception, bool status = false, MobilePriority priority = MobilePriority.Debug);
        void OnResume();
        void OnSleep();
        void OnStart();
        Task<ApiResult> Sync();
    }
}
