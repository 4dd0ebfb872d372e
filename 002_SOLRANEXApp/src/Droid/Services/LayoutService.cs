/*
 * Finds the packaged drawable whose name matches the file's base name and reads only its width and
 * height. Both ratio methods share _DecodeBounds and differ only in which side they divide by
 * which.
 */
using System.IO;
using Android.Graphics;
using SOLRANEX.Forms.Services.Layout;

namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// Image ratios from the size of the app's drawable of that name, read without decoding the
    /// pixels.
    /// </summary>
    public class LayoutService : ALayoutService
    {
        public override double HeightWidthRatio(string filename)
        {
            var options = _DecodeBounds(filename);
            // The cast to double comes before the division, so the result keeps its fraction. A
            // 300 wide by 200 high image gives 200 / 300 ≈ 0.667, where integer division would
            // give 0.
            return (double)options.OutHeight / options.OutWidth;
        }

        public override double WidthHeightRatio(string filename)
        {
            var options = _DecodeBounds(filename);
            return (double)options.OutWidth / options.OutHeight;
        }

        private static BitmapFactory.Options _DecodeBounds(string filename)
        {
            var context = Android.App.Application.Context;
            // Drawables are looked up by name without extension, so "icons/logo.png" becomes
            // "logo". Any folder part and extension of the given name are dropped.
            var id = context.Resources.GetIdentifier(Path.GetFileNameWithoutExtension(filename), "drawable", context.PackageName);
            // InJustDecodeBounds makes DecodeResource fill OutWidth and OutHeight without building
            // a bitmap.
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeResource(context.Resources, id, options);
            return options;
        }
    }
}
