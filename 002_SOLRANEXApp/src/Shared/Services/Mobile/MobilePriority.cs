/*
 * Ranks log severity from Debug (0) up to Fatal (3).
 */
namespace SOLRANEX.App.Shared.Services.Mobile
{
    public enum MobilePriority
    {
        Debug = 0,
        Info = 1,
        Error = 2,
        Fatal = 3,
    }
}
