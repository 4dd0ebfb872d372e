/*
 * Seven label kinds, numbered zero to six in declared order.
 */
namespace SOLRANEX.Forms.Templates.ContentViews.RichTextViews
{
    public enum LabelType
    {
        Bold,
        Heading1,
        Heading2,
        Heading3,
        Paragraph,
        Span,
        Text,
    }
}
