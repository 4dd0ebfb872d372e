namespace SOLRANEX.Forms.Effects
{
	/// <summary>
	/// Effect ids.
	/// </summary>
	public class EffectIds
	{
		/// <summary>
		/// Gets the label size font to fit.
		/// </summary>
		/// <value>The label size font to fit.</value>
		public static string LabelSizeFontToFit
		{
			// The routing id is the full type name of LabelSizeFontToFit. A platform effect must
			// resolve under this same id.
			get { return typeof(LabelSizeFontToFit).FullName; }
		}
	}

	/// <summary>
	/// Label size font to fit.
	/// </summary>
	public class LabelSizeFontToFit : Xamarin.Forms.RoutingEffect
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LabelSizeFontToFit"/> class.
		/// </summary>
		public LabelSizeFontToFit() : base(EffectIds.LabelSizeFontToFit)
		{
		}
	}
}
