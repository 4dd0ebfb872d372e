using System;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Data.Web
{
	/// <summary>
	/// Navigation of an ExWebView to a URL.
	/// </summary>
	public class WebNavigationEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebNavigationEventArgs"/> class.
		/// </summary>
		/// <param name="url">URL.</param>
		public WebNavigationEventArgs(string url)
		{
			Url = url;
		}

		/// <summary>
		/// Gets the URL.
		/// </summary>
		public string Url { get; private set; }
	}

	/// <summary>
	/// Raised when a navigation starts.
	/// </summary>
	public class WebNavigatingEventArgs : WebNavigationEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebNavigatingEventArgs"/> class.
		/// </summary>
		/// <param name="url">URL.</param>
		public WebNavigatingEventArgs(string url) : base(url)
		{
		}
	}

	/// <summary>
	/// Raised when a navigation has ended. The result is the Xamarin.Forms enum.
	/// </summary>
	public class WebNavigatedEventArgs : WebNavigationEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebNavigatedEventArgs"/> class.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="result">Result.</param>
		public WebNavigatedEventArgs(string url, WebNavigationResult result) : base(url)
		{
			Result = result;
		}

		/// <summary>
		/// Gets the result of the navigation.
		/// </summary>
		public WebNavigationResult Result { get; private set; }
	}
}
