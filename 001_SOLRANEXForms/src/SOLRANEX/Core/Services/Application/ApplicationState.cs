namespace SOLRANEX.Core.Services.Application
{
    /// <summary>
    /// Which portal the application talks to.
    /// </summary>
    public enum ApplicationState
    {
        Dev,
        Live
    }
}
