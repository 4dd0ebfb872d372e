/*
 * An empty content view with no members beyond those it inherits.
 */
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls.Scanner
{
    public class DefaultTopContent : ContentView
    {
    }
}
