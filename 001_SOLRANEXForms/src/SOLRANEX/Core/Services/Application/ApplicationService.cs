/*
 * Keeps the application values in a dictionary and takes its lock on each set and read, so values
 * can be set and read from several threads. The API services read values such as "ApiUrl" and
 * "User-Agent" by key.
 */
using System;
using System.Collections.Generic;

namespace SOLRANEX.Core.Services.Application
{
    /// <summary>
    /// Keeps the application values in memory.
    /// </summary>
    public class ApplicationService : AService, IApplicationService
    {
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public override Type IService => typeof(IApplicationService);

        public ApplicationState ApplicationState { get; private set; }

        public IApplicationService SetValue(string key, object value)
        {
            lock (_Values)
            {
                _Values[key] = value;
            }
            return this;
        }

        public T RetrieveValue<T>(string key)
        {
            lock (_Values)
            {
                // A missing key gives default(T), as does a stored value of another type or a
                // stored null. For example, an int stored under "ApiUrl" and read as a string
                // gives null rather than an exception.
                return _Values.TryGetValue(key, out var value) && value is T typed ? typed : default(T);
            }
        }

        public IApplicationService SetApplicationState(ApplicationState state)
        {
            ApplicationState = state;
            return this;
        }
    }
}
