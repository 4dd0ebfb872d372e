using System;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Validation;

namespace SOLRANEX.Forms.Services.Layout
{
	/// <summary>
	/// The Linear Layout Service has to do raw conversion math for translating between 1000 x XXX monitors
	/// into actual device pixles.
	/// 
	/// It allows for developers to write layouts for 1000 x Anything and phone and then have it just convert
	/// for them the actual flat fractional decmial values.
	/// </summary>
	public abstract class ALayoutService : AService, ILayoutService
	{
		#region Implementation of IService

		/// <summary>
		/// The service Type used for resolving the service. It must always be the base class
		/// of the service, not the service itself!.
		/// </summary>
		/// <value>The type of the i service.</value>
		public override Type IService
		{
			// Resolution uses the interface type, so callers ask for ILayoutService rather than
			// this class.
			get { return typeof(ILayoutService); }
		}
		#endregion

		#region Implementation of ILayoutService
		
		/// <summary>
		/// Heights the width ratio.
		/// </summary>
		/// <returns>The width ratio.</returns>
		/// <param name="filename">Filename.</param>
		public abstract double HeightWidthRatio(string filename);

		/// <summary>
		/// Widths the height ratio.
		/// </summary>
		/// <returns>The height ratio.</returns>
		/// <param name="filename">Filename.</param>
		public abstract double WidthHeightRatio(string filename);
		
		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <returns>The height.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="width">Width.</param>
		public double GetHeight(string filename, double width)
		{
			SOLRANEXContract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(filename), "Filename must not be null or an empty string.");
			// Negative widths are clamped to zero, so the height is then zero rather than
			// negative.
			var w = width >= 0 ? width : 0;
			return HeightWidthRatio(filename) * w;
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <returns>The height.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="requestedWidth">Requested width.</param>
		/// <param name="parentWidth">Parent width.</param>
		/// <param name="virtualWidth">Virtual width.</param>
		public double GetHeight(string filename, double requestedWidth, double parentWidth, double virtualWidth = 1000)
		{

			SOLRANEXContract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(filename), "Filename must not be null or an empty string.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(requestedWidth >= 0, "Requested width cannot be less than zero");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentWidth > 0, "Parent Width cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualWidth >= 0, "Virtual Width cannot be less than zero");

			// The real width is parentWidth scaled by requestedWidth / virtualWidth, and the
			// height follows from the image ratio. Example: ratio 0.5, parent 360 and requested
			// 500 of 1000 give 0.5 * 360 * 0.5 = 90.
			return HeightWidthRatio(filename) * parentWidth * (requestedWidth / virtualWidth);
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <returns>The height.</returns>
		/// <param name="heightRequested">Height requested.</param>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="virtualHeight">Virtual height.</param>
		public double GetHeight(double heightRequested, double parentHeight, double virtualHeight = 1000)
		{
			
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(heightRequested >= 0, "Requested width cannot be less than zero");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentHeight > 0, "Parent Width cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualHeight >= 0, "Virtual Width cannot be less than zero");

			// Example: 250 of a 1000 virtual height in a 640 parent gives 160.
			return heightRequested / virtualHeight * parentHeight;
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <returns>The width.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="height">Height.</param>
		public double GetWidth(string filename, double height)
		{
			// Takes no argument checks and does no clamping, so a negative height yields a
			// negative width.
			return WidthHeightRatio(filename) * height;
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <returns>The width.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="requestedHeight">Requested height.</param>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="virtualHeight">Virtual height.</param>
		public double GetWidth(string filename, double requestedHeight, double parentHeight, double virtualHeight = 1000)
		{
			// Example: ratio 2, parentHeight 640 and requested 250 of 1000 give 2 * 640 * 0.25 =
			// 320.
			return WidthHeightRatio(filename) * parentHeight * (requestedHeight / virtualHeight);
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <returns>The width.</returns>
		/// <param name="widthRequested">Width requested.</param>
		/// <param name="parentWidth">Parent width.</param>
		/// <param name="virtualWidth">Virtual width.</param>
		public double GetWidth(double widthRequested, double parentWidth, double virtualWidth = 1000)
		{
			// Maps a real width back to virtual units. Example: 180 in a 360 parent with
			// virtualWidth 1000 gives 500.
			return (widthRequested / parentWidth) * virtualWidth;
		}

		/// <summary>
		/// Gets the width of the width from height.
		/// </summary>
		/// <returns>The width from height.</returns>
		/// <param name="ratio">Ratio.</param>
		/// <param name="heightRequest">Height request.</param>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="virtualHeight">Virtual height.</param>
		public double GetWidthFromHeight(double ratio, double heightRequest, double parentHeight, double virtualHeight = 1000)
		{
			// The height is first converted to parent units, then multiplied by the caller's
			// ratio. Example: 250 of 1000 at 640 gives 160, and ratio 1.5 gives 240.
			return GetHeight(heightRequest, parentHeight, virtualHeight) * ratio;
		}

		/// <summary>
		/// Allows you to position an image evenly in the parent along the horizontal area.
		/// </summary>
		/// <returns>The offset.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="requestedHeight">Requested height.</param>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="parentWidth">Parent width.</param>
		/// <param name="virtualOffset">Virtual offset.</param>
		/// <param name="virtualHeight">Virtual height.</param>
		public double XOffset(string filename , double requestedHeight, double parentHeight, double parentWidth, double virtualOffset = 0, double virtualHeight = 1000)
		{

			SOLRANEXContract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(filename), "Filename must not be null or an empty string.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(requestedHeight >= 0, "Requested Height cannot be less than zero.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentHeight > 0, "Parent Height cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentWidth > 0, "Parent Width cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualHeight >= 0, "Virtual Width cannot be less than zero");


			// The image is centred by taking half its real width from half the parent width.
			// virtualOffset is then added unscaled, in parent units. Example: parent 360 and image
			// width 320 give 180 - 160 = 20.
			return (parentWidth/2) - (GetWidth(filename, requestedHeight, parentHeight, virtualHeight)/2) + virtualOffset;
		}

		/// <summary>
		/// Allows you to position an image evenly in the parent along the horizontal area.
		/// </summary>
		/// <returns>The offset.</returns>
		/// <param name="requestedWidth">Requested width.</param>
		/// <param name="parentWidth">Parent width.</param>
		/// <param name="virtualOffset">Virtual offset.</param>
		/// <param name="virtualWidth">Virtual width.</param>
		public double XOffset(double requestedWidth , double parentWidth, double virtualOffset = 0, double virtualWidth = 1000)
		{
			
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(requestedWidth>= 0, "Requested Width cannot be less than zero.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentWidth> 0, "Parent Width cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualWidth >= 0, "Virtual Width cannot be less than zero");

			// The requested virtual width is scaled into parent units before halving. Example:
			// 500 of 1000 in a 360 parent is 180 wide, so the offset is 180 - 90 = 90.
			return (parentWidth / 2) - (requestedWidth / virtualWidth * parentWidth / 2) + virtualOffset;
		}

		/// <summary>
		/// Allows you to position an image evenly in the parent along the horizontal area.
		/// </summary>
		/// <returns>The offset height.</returns>
		/// <param name="ratio">Ratio.</param>
		/// <param name="requestedHeight">Requested height.</param>
		/// <param name="parentWidth">Parent width.</param>
		/// <param name="virtualOffset">Virtual offset.</param>
		/// <param name="virtualHeight">Virtual height.</param>
		public double XOffsetHeight(double ratio, double requestedHeight, double parentWidth, double parentHeight, double virtualOffset = 0, double virtualHeight = 1000)
		{
			
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(requestedHeight>= 0, "Requested Height cannot be less than zero.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentWidth> 0, "Parent Width cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentHeight > 0, "Parent Height cannot be less than one.");
			// Only this offset method requires a non-negative virtualOffset. The ratio itself is
			// not checked.
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualOffset >= 0, "Virtual Offset cannot be less than zero");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualHeight >= 0, "Virtual Width cannot be less than zero");

			return (parentWidth/2) - (GetWidthFromHeight(ratio, requestedHeight, parentHeight, virtualHeight)/2) + virtualOffset;
		}
		
		/// <summary>
		/// Allows you to position an image evenly in the parent along the horizontal area.
		/// </summary>
		/// <returns>The offset.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="requestedWidth">Requested width.</param>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="parentWidth">Parent width.</param>
		/// <param name="virtualOffset">Virtual offset.</param>
		/// <param name="virtualWidth">Virtual width.</param>
		public double YOffset(string filename , double requestedWidth, double parentHeight, double parentWidth, double virtualOffset = 0, double virtualWidth = 1000)
		{
			// No checks here, but the GetHeight overload called enforces a non-empty filename and
			// the width ranges.
			return (parentHeight/2) - (GetHeight(filename, requestedWidth, parentWidth, virtualWidth)/2) + virtualOffset;
		}

		/// <summary>
		/// Allows you to position an image evenly in the parent along the horizontal area.
		/// </summary>
		/// <returns>The offset.</returns>
		/// <param name="requestedHeight">Requested height.</param>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="virtualOffset">Virtual offset.</param>
		/// <param name="virtualHeight">Virtual height.</param>
		public double YOffset(double requestedHeight , double parentHeight, double virtualOffset = 0, double virtualHeight = 1000)
		{
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(requestedHeight >= 0, "Requested height cannot be less than zero.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(parentHeight > 0, "Parent height cannot be less than one.");
			SOLRANEXContract.Requires<ArgumentOutOfRangeException>(virtualHeight >= 0, "Virtual height cannot be less than zero");

			// Unlike the other offset methods, virtualOffset here is scaled into parent units.
			// Example: requested 250 and offset 50 in a 640 parent with virtualHeight 1000 gives
			// 320 - 80 + 32 = 272.
			return (parentHeight / 2) - (GetHeight(requestedHeight, parentHeight, virtualHeight) / 2) + (virtualOffset * (parentHeight / virtualHeight));
		}

		#endregion
	}
}
