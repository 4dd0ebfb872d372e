using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Extensions
{
	/// <summary>
	/// View extensions.
	/// </summary>
	public static class ViewExtensions
	{
		/// <summary>
		/// These names tie each animation to its Cancel method, which aborts the animation by the
		/// same name.
		/// </summary>
		private const string ShiftColorToName = "ShiftColorTo";
		private const string OnTapName = "OnTap";

		/// <summary>
		/// Shifts the color of a element to a specific color and back using a animation
		/// </summary>
		/// <returns>Task.</returns>
		/// <param name="self">Self.</param>
		/// <param name="sourceColor">Source color.</param>
		/// <param name="targetColor">Target color.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="length">Length.</param>
		/// <param name="easing">Easing.</param>
		public static Task<bool> ShiftColorTo(this VisualElement self, Color sourceColor, Color targetColor, Action<Color> callback, uint length = 250, Easing easing = null)
		{
			// Every channel, alpha included, is interpolated linearly: t = 0 gives the source and
			// t = 1 the target. R going from 0.2 to 0.6 is 0.4 at t = 0.5.
			Func<double, Color> transform = (t) => Color.FromRgba(sourceColor.R + t * (targetColor.R - sourceColor.R), sourceColor.G + t * (targetColor.G - sourceColor.G), sourceColor.B + t * (targetColor.B - sourceColor.B), sourceColor.A + t * (targetColor.A - sourceColor.A));
			return Animate(self, ShiftColorToName, transform, callback, length, easing);
		}

		/// <summary>
		/// Runs animation on the tap
		/// </summary>
		/// <returns>The tap.</returns>
		/// <param name="self">Self.</param>
		/// <param name="originalColor">Original color.</param>
		/// <param name="fadeColor">Fade color.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="length">Length.</param>
		/// <param name="easing">Easing.</param>
		public static Task<bool> OnTap(this VisualElement self, Color originalColor, Color fadeColor, Action<Color> callback, uint length = 250, Easing easing = null)
		{
			// The first half goes from the original colour to the fade colour at double speed, and
			// the second half returns. At t = 0.25 the colour is midway to the fade colour, and at
			// t = 1 it is the original again.
			Func<double, Color> transform = (t) => { if (t < 0.5) { var a = t * 2; return Color.FromRgba(originalColor.R + a * (fadeColor.R - originalColor.R), originalColor.G + a * (fadeColor.G - originalColor.G), originalColor.B + a * (fadeColor.B - originalColor.B), originalColor.A + a * (fadeColor.A - originalColor.A)); } else {var b = (t - 0.5) * 2; return Color.FromRgba(fadeColor.R  + b* (originalColor.R - fadeColor.R), fadeColor.G+ b   * (originalColor.G - fadeColor.G), fadeColor.B + b* (originalColor.B - fadeColor.B), fadeColor.A + b * (originalColor.A - fadeColor.A)); } };
			return Animate(self, OnTapName, transform, callback, length, easing);
		}

		/// <summary>
		/// Cancelles the shift animation
		/// </summary>
		/// <param name="self">Self.</param>
		public static void CancelShiftColorTo(this VisualElement self)
		{
			self.AbortAnimation(ShiftColorToName);
		}

		/// <summary>
		/// Cancels the tap.
		/// </summary>
		/// <param name="self">Self.</param>
		public static void CancelTapAnimation(this VisualElement self)
		{
			self.AbortAnimation(OnTapName);
		}
	
		static Task<bool> Animate<T>(VisualElement element, string name, Func<double, T> transform, Action<T> callback, uint length, Easing easing)
		{
			// A null easing defaults to linear.
			easing = easing ?? Easing.Linear;
			var taskCompletionSource = new TaskCompletionSource<bool>();
			// The animation ticks every 16 ms. The finished callback's bool is true when the
			// animation was aborted, and that value becomes the task result.
			element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
			return taskCompletionSource.Task;
		}
	}
}
