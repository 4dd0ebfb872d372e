/*
 * Builds a form from the four feedback fields, posts it and turns the portal's answer into an
 * ApiResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.Core.Services.Support
{
    /// <summary>
    /// Posts feedback to support/feedback.
    /// </summary>
    public class SupportService : AApiService, ISupportService
    {
        public override Type IService => typeof(ISupportService);

        public async Task<ApiResult> SubmitFeedback(string name, string email, string subject, string message)
        {
            // Null fields are sent as empty strings, so all four keys are always in the form.
            var form = new Dictionary<string, string>
            {
                { "name", name ?? "" },
                { "email", email ?? "" },
                { "subject", subject ?? "" },
                { "message", message ?? "" },
            };
            var response = await PostAsync("support/feedback", form);
            // Only status 200 counts as success; the portal's messages are passed on either way.
            return new ApiResult(response.StatusCode == 200, response.Messages);
        }
    }
}
