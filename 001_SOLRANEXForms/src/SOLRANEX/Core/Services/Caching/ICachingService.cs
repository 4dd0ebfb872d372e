namespace SOLRANEX.Core.Services.Caching
{
    /// <summary>
    /// Persistent key/value cache.
    /// </summary>
    public interface ICachingService : IService
    {
        /// <summary>
        /// The stored value of a key, or <paramref name="fallback"/> when there is none.
        /// </summary>
        T Get<T>(string key, T fallback = default(T));

        /// <summary>
        /// Stores (or replaces) the value of a key; false when it could not be stored.
        /// </summary>
        bool Set<T>(string key, T value);
    }
}
