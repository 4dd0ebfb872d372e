using System;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Data.Web
{
	/// <summary>
	/// The eval requester.
	/// </summary>
	public class EvalRequester : BindableObject
	{
		/// <summary>
		/// Raises the request Javascript event.
		/// </summary>
		/// <param name="script">Script.</param>
		public void Eval(string script)
		{
			// The event is raised later on the main thread, so Eval returns before any handler
			// runs. With no subscribers, the script is dropped. The event is internal, so only
			// this assembly can subscribe.
			Device.BeginInvokeOnMainThread(() => {
				RequestReceived?.Invoke (this, script);
			});
		}

		/// <summary>
		/// Occurs when on request recieved.
		/// </summary>
		internal event EventHandler<string> RequestReceived;
	}

	/// <summary>
	/// Represents an event that contains a Javascript and is raised when Javascript needs to be evaled
	/// </summary>
	public class EvalRequested : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SOLRANEX.Forms.Data.Web.EvalRequested"/> class.
		/// </summary>
		/// <param name="script">Script.</param>
		public EvalRequested(string script)
		{
			Script = script;
		}

		/// <summary>
		/// The Javascript
		/// </summary>
		/// <value>The script.</value>
		public string Script { get; private set; }

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SOLRANEX.Forms.Data.Web.EvalRequested"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="SOLRANEX.Forms.Data.Web.EvalRequested"/>.</returns>
		public override string ToString ()
		{
			return string.Format ("[EvalRequested: Script={0}]", Script);
		}
	}
}
