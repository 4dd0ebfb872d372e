/*
 * Four list marker styles, numbered zero to three, with None last.
 */
namespace SOLRANEX.Forms.Templates.ContentViews.RichTextViews
{
    public enum ListStyle
    {
        Alphabet,
        Numeric,
        Hyphen,
        None
    }
}
