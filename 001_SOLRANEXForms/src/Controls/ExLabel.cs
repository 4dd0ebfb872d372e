using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls
{
    /// <summary>
    /// The library's label. It adds nothing to Label.
    /// </summary>
    public class ExLabel : Label
    {
    }
}
