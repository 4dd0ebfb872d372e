/*
 * Two list kinds, ordered and unordered, valued zero and one.
 */
namespace SOLRANEX.Forms.Templates.ContentViews.RichTextViews
{
    public enum ListType 
    {
        Ordered,
        UnOrdered
    }
}
