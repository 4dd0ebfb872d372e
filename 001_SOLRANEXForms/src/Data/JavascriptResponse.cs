using System;

using Newtonsoft.Json.Linq;

namespace SOLRANEX.Forms.Data
{
	/// <summary>
	/// Javascript response.
	/// </summary>
	public class JavascriptResponse
	{
		/// <summary>
		/// Gets or sets the action.
		/// </summary>
		/// <value>The action.</value>
		public string Action { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public JObject Data { get; set; }

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SOLRANEX.Forms.Data.JavascriptResponse"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="SOLRANEX.Forms.Data.JavascriptResponse"/>.</returns>
		public override string ToString()
		{
			// Data is written out as its JSON text. A null Action, Message or Data shows as an
			// empty field.
			return string.Format("[JavascriptResponse Action: {0}, Message: {1}, Data: {2}]", Action, Message, Data);
		}
	}
}
