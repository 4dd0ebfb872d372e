using System;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Extensions
{
	/// <summary>
	/// SOLRANEX.Forms Color extensions.
	/// </summary>
	public static class ColorExtensions
	{
		/// <summary>
		/// Converts a color to a Hex string
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="c">C.</param>
		public static string HexConverter(this Color c)
		{
			// Each 0–1 channel is scaled to 0–255, truncated and written as two hex digits. R =
			// 0.5 gives 127, "7f". Alpha is dropped.
			return "#" + ((int)(c.R*255)).ToString("x2") + ((int)(c.G*255)).ToString("x2") + ((int)(c.B*255)).ToString("x2");
		}

		/// <summary>
		/// Converts a color to a RGB String
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="c">C.</param>
		public static string RGBConverter(this Color c)
		{
			// This uses the same truncation in decimal, for example "RGB(255,127,0)". Alpha is
			// dropped.
			return "RGB(" + ((int)(c.R*255)).ToString() + "," + ((int)(c.G*255)).ToString() + "," + ((int)(c.B*255)).ToString() + ")";
		}
	}
}
