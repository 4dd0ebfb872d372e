/*
 * Holds action, developer and message strings plus a free-form JSON object in Data. ToString
 * prints all four on one line.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SOLRANEX.App.Shared.Data
{
    public class JavascriptResponse
    {
        #region Properties
        public string Action { get; set; }

        public string Developer { get; set; }

        public string Message { get; set; }

        public JObject Data { get; set; }
        #endregion Properties

        public override string ToString()
        {
            return $"[JavascriptResponse Action: {Action}, Developer: {Developer}, Message: {Message}, Data: {Data}]";
        }
    }
}
