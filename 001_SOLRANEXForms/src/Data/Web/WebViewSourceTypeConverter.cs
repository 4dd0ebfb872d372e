using System;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Data.Web
{
	/// <summary>
	/// Converts a string to a URL source.
	/// </summary>
	public class WebViewSourceTypeConverter : TypeConverter
	{
		/// <summary>
		/// Converts a URL string. A null value cannot be converted.
		/// </summary>
		/// <param name="value">URL.</param>
		public override object ConvertFromInvariantString(string value)
		{
			if (value != null)
				return new UrlWebViewSource { Url = value };

			throw new InvalidOperationException(string.Format("Cannot convert \"{0}\" into {1}", value, typeof(UrlWebViewSource)));
		}
	}
}
