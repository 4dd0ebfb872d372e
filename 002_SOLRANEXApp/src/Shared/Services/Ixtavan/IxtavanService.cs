/*
 * Requests a password reset by posting the username to the id/reset_password endpoint, and reports
 * success only when the response status is exactly 200.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.App.Shared.Services.Ixtavan {
    public class IxtavanService : AApiService, IIxtavanService {
        #region Methods
        public override Type IService { get { return typeof(IIxtavanService); } }

        public async Task<ApiResult> ResetPassword(string username) {
            Dictionary<string, string> _Params = new Dictionary<string, string> {
                { "username", username }
            };

            ApiResponse _Result = await this.PostAsync("id/reset_password", _Params);

            // A 201 or 204 still counts as failure, and the server messages are passed through
            // either way.
            return new ApiResult(_Result.StatusCode == 200, _Result.Messages);
        }
        #endregion
    }
}
