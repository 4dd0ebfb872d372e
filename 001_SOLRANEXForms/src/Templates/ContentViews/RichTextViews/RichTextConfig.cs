using Xamarin.Forms;

namespace SOLRANEX.Forms.Templates.ContentViews.RichTextViews
{
    /// <summary>
    /// Colours a RichTextView draws with. Color.Default leaves a label's own colour.
    /// </summary>
    public class RichTextConfig
    {
        public Color BodyColor { get; set; } = Color.Default;

        public Color Header1Color { get; set; } = Color.Default;

        public Color Header2Color { get; set; } = Color.Default;

        public Color Header3Color { get; set; } = Color.Default;

        public Color TableBodyTextColor { get; set; } = Color.Default;

        public Color TableHeaderTextColor { get; set; } = Color.Default;
    }
}
