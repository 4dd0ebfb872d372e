/*
 * Reports an error to the server by posting a one-entry dictionary, keyed "message", to the
 * "system/logerror" endpoint through the base API service's PostAsync.
 */
namespace SOLRANEX.App.Shared.Services.DebugInfo
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using SOLRANEX.Core.Services.Api;

    public class DebugLoggingService : AApiService, IDebugLoggingService
    {
        public override Type IService
        {
            get
            {
                return typeof(IDebugLoggingService);
            }
        }

        /// <summary>
        /// Being async void, this returns to the caller once the post starts, and callers cannot
        /// await it.
        /// </summary>
        public async void LogError(string message)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string> {
                { "message", message }
            };
            Dictionary<string, string> data = dictionary;
            await base.PostAsync("system/logerror", data);
        }
    }
}
