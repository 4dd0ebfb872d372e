using Xamarin.Forms;

namespace SOLRANEX.Forms.Data.Web
{
	/// <summary>
	/// Represents an Html source for the WebView control.
	/// </summary>
	public class HtmlWebViewSource : WebViewSource
	{
		/// <summary>
		/// The internal html content.
		/// </summary>
		public static readonly BindableProperty HtmlProperty = BindableProperty.Create(
			propertyName: "Html",
			returnType: typeof(string),
			declaringType: typeof(HtmlWebViewSource),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: (bindable, oldvalue, newvalue) => ((HtmlWebViewSource)bindable).OnSourceChanged ()
		);

		/// <summary>
		/// The base Url
		/// </summary>
		public static readonly BindableProperty BaseUrlProperty = BindableProperty.Create(
			propertyName: "BaseUrl",
			returnType: typeof(string),
			declaringType: typeof(HtmlWebViewSource),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: (bindable, oldvalue, newvalue) => ((HtmlWebViewSource)bindable).OnSourceChanged ()
		);

		/// <summary>
		/// Gets or sets the html content.
		/// </summary>
		/// <value>The HTML.</value>
		public string Html {
			// Setting Html or BaseUrl calls OnSourceChanged, which signals that the source has
			// changed.
			get { return (string)GetValue(HtmlProperty); }
			set {  SetValue (HtmlProperty, value); }
		}

		/// <summary>
		/// Gets or sets the base URL.
		/// </summary>
		/// <value>The base URL.</value>
		public string BaseUrl {
			get { return (string)GetValue(BaseUrlProperty); }
			set {  SetValue (BaseUrlProperty, value); }
		}

		/// <summary>
		/// Loads the content.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		public override void Load (IWebViewDelegate renderer) {
			// The current Html and BaseUrl are passed as they are. Both default to null when never
			// set.
			renderer.LoadHtml (Html, BaseUrl);
		}
	}
}
