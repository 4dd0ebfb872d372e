/*
 * Lists four command kinds, numbered zero to three in declared order.
 */
namespace SOLRANEX.Forms.Controls
{
    public enum ExListCommandType
    {
        Clear,
        Initial,
        More,
        Refresh
    }
}
