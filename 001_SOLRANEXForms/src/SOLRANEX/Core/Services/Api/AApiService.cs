using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Application;

namespace SOLRANEX.Core.Services.Api
{
    /// <summary>
    /// Base of the portal API services. Calls go to the application value "ApiUrl" + path with the
    /// "User-Agent" value and, while a player is signed in, "Authorization: Bearer token". The
    /// JSON answer {"messages":[...],"data":...} is read into an <see cref="ApiResponse"/>.
    /// </summary>
    public abstract class AApiService : AService, IApiService
    {
        private static readonly HttpClient _Client = new HttpClient();

        /// <summary>
        /// The session token of the signed-in player (set on login, cleared on logout).
        /// </summary>
        internal static string AuthToken { get; set; }

        /// <summary>
        /// GET path with the query values.
        /// </summary>
        protected async Task<ApiResponse<T>> GetAsync<T>(string path, Dictionary<string, string> query = null)
        {
            var url = _Url(path);
            if (query != null && query.Count > 0)
            {
                url += "?" + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            }
            var response = new ApiResponse<T>();
            var data = await _SendAsync(new HttpRequestMessage(HttpMethod.Get, url), response);
            response.Data = _ToData<T>(data);
            return response;
        }

        /// <summary>
        /// POST path with the form values (application/x-www-form-urlencoded).
        /// </summary>
        protected async Task<ApiResponse<T>> PostAsync<T>(string path, Dictionary<string, string> form)
        {
            var response = new ApiResponse<T>();
            var data = await _SendAsync(_Post(path, form), response);
            response.Data = _ToData<T>(data);
            return response;
        }

        /// <summary>
        /// POST path with the form values; the answer's data is not read.
        /// </summary>
        protected async Task<ApiResponse> PostAsync(string path, Dictionary<string, string> form)
        {
            var response = new ApiResponse();
            await _SendAsync(_Post(path, form), response);
            return response;
        }

        private static string _Url(string path)
        {
            return Resolver.Resolve<IApplicationService>()?.RetrieveValue<string>("ApiUrl") + path;
        }

        private static HttpRequestMessage _Post(string path, Dictionary<string, string> form)
        {
            return new HttpRequestMessage(HttpMethod.Post, _Url(path))
            {
                Content = new FormUrlEncodedContent(form ?? new Dictionary<string, string>())
            };
        }

        /// <summary>
        /// Sends the request and fills StatusCode and Messages; returns the answer's data token.
        /// A failed send gives status 0 and one Error message.
        /// </summary>
        private static async Task<JToken> _SendAsync(HttpRequestMessage request, ApiResponse response)
        {
            var userAgent = Resolver.Resolve<IApplicationService>()?.RetrieveValue<string>("User-Agent");
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            }
            var token = AuthToken;
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            string body;
            try
            {
                using (var answer = await _Client.SendAsync(request))
                {
                    response.StatusCode = (int)answer.StatusCode;
                    body = await answer.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                response.StatusCode = 0;
                response.Messages.Add(new ApiMessage { Type = "Error", Message = e.Message });
                return null;
            }

            JObject json;
            try
            {
                json = JObject.Parse(body);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                // Not a JSON object: the status alone tells the caller what happened.
                return null;
            }
            var messages = json["messages"] as JArray;
            if (messages != null)
            {
                response.Messages.AddRange(messages.ToObject<List<ApiMessage>>());
            }
            return json["data"];
        }

        private static T _ToData<T>(JToken data)
        {
            return data == null || data.Type == JTokenType.Null ? default(T) : data.ToObject<T>();
        }
    }
}
