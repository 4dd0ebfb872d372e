using Xamarin.Forms;

namespace SOLRANEX.Forms.Data.Web
{
	/// <summary>
	/// Represents a URL source for the ExWebView control.
	/// </summary>
	public class UrlWebViewSource : WebViewSource
	{
		/// <summary>
		/// The URL.
		/// </summary>
		public static readonly BindableProperty UrlProperty = BindableProperty.Create(
			propertyName: "Url",
			returnType: typeof(string),
			declaringType: typeof(UrlWebViewSource),
			defaultValue: default(string),
			propertyChanged: (bindable, oldvalue, newvalue) => ((UrlWebViewSource)bindable).OnSourceChanged ()
		);

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		public string Url {
			get { return (string)GetValue(UrlProperty); }
			set { SetValue(UrlProperty, value); }
		}

		/// <summary>
		/// Loads the URL.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		public override void Load (IWebViewDelegate renderer) {
			renderer.LoadUrl (Url);
		}
	}
}
