using System;

namespace SOLRANEX.Core.Validation
{
    /// <summary>
    /// Checks of conditions.
    /// </summary>
    public static class SOLRANEXContract
    {
        /// <summary>
        /// Throws a <typeparamref name="TException"/> built with <paramref name="message"/> when
        /// <paramref name="condition"/> is false.
        /// </summary>
        public static void Requires<TException>(bool condition, string message) where TException : Exception
        {
            if (!condition)
            {
                throw (TException)Activator.CreateInstance(typeof(TException), message);
            }
        }

        /// <summary>
        /// Returns <paramref name="condition"/>; when it is false, first calls
        /// <paramref name="onFailure"/> with <paramref name="data"/>.
        /// </summary>
        public static bool Validate(bool condition, Action<object> onFailure, object data)
        {
            if (!condition)
            {
                onFailure?.Invoke(data);
            }
            return condition;
        }
    }
}
