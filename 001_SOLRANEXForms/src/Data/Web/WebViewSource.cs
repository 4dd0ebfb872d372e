using System;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Data.Web
{
	/// <summary>
	/// Represents a source for the ExWebView control.
	/// </summary>
	[TypeConverter(typeof(WebViewSourceTypeConverter))]
	public abstract class WebViewSource : BindableObject
	{
		/// <summary>
		/// A string becomes a URL source, so a bound string loads as a URL.
		/// </summary>
		/// <param name="url">URL.</param>
		public static implicit operator WebViewSource(string url)
		{
			return new UrlWebViewSource { Url = url };
		}

		/// <summary>
		/// Occurs when the content of the source changes.
		/// </summary>
		public event EventHandler SourceChanged;

		/// <summary>
		/// Raises SourceChanged.
		/// </summary>
		protected void OnSourceChanged()
		{
			SourceChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Loads the content through the renderer.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		public abstract void Load(IWebViewDelegate renderer);
	}
}
