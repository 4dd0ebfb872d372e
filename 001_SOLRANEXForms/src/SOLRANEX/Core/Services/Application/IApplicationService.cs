namespace SOLRANEX.Core.Services.Application
{
    /// <summary>
    /// Application wide settings by key (e.g. "ApiUrl", "BaseUrl", "User-Agent").
    /// </summary>
    public interface IApplicationService : IService
    {
        /// <summary>
        /// The state set by <see cref="SetApplicationState"/>.
        /// </summary>
        ApplicationState ApplicationState { get; }

        /// <summary>
        /// Sets (or replaces) the value of a key; returns this service for chaining.
        /// </summary>
        IApplicationService SetValue(string key, object value);

        /// <summary>
        /// The value of a key, or the default of <typeparamref name="T"/> when it is not set or is
        /// not a <typeparamref name="T"/>.
        /// </summary>
        T RetrieveValue<T>(string key);

        /// <summary>
        /// Sets the application state; returns this service for chaining.
        /// </summary>
        IApplicationService SetApplicationState(ApplicationState state);
    }
}
