// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Widget.EditText, holding its text.
using Android.Content;

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context)
        {
        }

        public string Text { get; set; }
    }
}
