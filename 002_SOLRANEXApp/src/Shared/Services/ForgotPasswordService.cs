/*
 * Sends a password-reset request for one account and reports whether the backend accepted it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;

using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Support;


namespace SOLRANEX.App.Shared.Services
{
    public class ForgotPasswordService : AApiService, IForgotPasswordService
    {
        public override Type IService => typeof(IForgotPasswordService);

        public async Task<ApiResult> ForgotPasswordCall(string username)
        {
            // The username goes out under the "email" key. Success means a status of exactly 200,
            // and the response messages are passed back read-only.
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                {"email",username }
            };

            var response = await base.PostAsync("user/forgot", data);

            return new ApiResult(isSuccess: response.StatusCode == 200, messages: response.Messages.AsReadOnly());
        }
    }
}
