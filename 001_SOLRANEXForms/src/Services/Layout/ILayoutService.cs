/*
 * Contract for sizing and placing elements. Sizes come from an image file's proportions, from an
 * explicit ratio, or from a requested size given against a parent size and a virtual extent that
 * defaults to 1000. Offsets default to 0 on that same virtual scale.
 */
using SOLRANEX.Core.Services;

namespace SOLRANEX.Forms.Services.Layout
{
    public interface ILayoutService : IService
    {
        double GetHeight(string filename, double width);
        double GetHeight(string filename, double requestedWidth, double parentWidth, double virtualWidth = 1000);

        double GetHeight(double heightRequested, double parentHeight, double virtualHeight = 1000);
        double GetWidth(string filename, double height);
        double GetWidth(string filename, double requestedHeight, double parentHeight, double virtualHeight = 1000);
        double GetWidth(double widthRequested, double parentWidth, double virtualWidth = 1000);
        double GetWidthFromHeight(double ratio, double heightRequest, double parentHeight, double virtualHeight = 1000);
        double HeightWidthRatio(string filename);
        double WidthHeightRatio(string filename);

        /// <summary>
        /// The XOffset and YOffset overloads that take a file name need both parent dimensions. The
        /// others take only the parent size along their own axis.
        /// </summary>
        double XOffset(string filename, double requestedHeight, double parentHeight, double parentWidth,
                       double virtualOffset = 0, double virtualHeight = 1000);

        double XOffset(double requestedWidth, double parentWidth, double virtualOffset = 0, double virtualWidth = 1000);

        double XOffsetHeight(double ratio, double requestedHeight, double parentWidth, double parentHeight,
                             double virtualOffset = 0, double virtualHeight = 1000);

        double YOffset(string filename, double requestedWidth, double parentHeight, double parentWidth,
                       double virtualOffset = 0, double virtualWidth = 1000);

        double YOffset(double requestedHeight, double parentHeight, double virtualOffset = 0, double virtualHeight = 1000);
    }
}
