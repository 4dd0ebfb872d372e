namespace SOLRANEX.Core.Services.Api
{
    /// <summary>
    /// A message of a portal answer.
    /// </summary>
    public class ApiMessage
    {
        /// <summary>
        /// "Success", "Error" or "Info".
        /// </summary>
        public string Type { get; set; }

        public string Message { get; set; }
    }
}
