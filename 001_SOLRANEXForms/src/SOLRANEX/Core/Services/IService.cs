using System;

namespace SOLRANEX.Core.Services
{
    /// <summary>
    /// A service the Core IOC (<see cref="SOLRANEX.Core.IOC.Resolver"/>) creates and hands out.
    /// </summary>
    public interface IService
    {
        /// <summary>
        /// The type the service is resolved by.
        /// </summary>
        Type IService { get; }

        /// <summary>
        /// The index of the service within the Core IOC.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// Whether the service is portable or platform specific.
        /// </summary>
        ServiceType ServiceType { get; }

        /// <summary>
        /// Sets the order; done by the Core IOC when it registers the service.
        /// </summary>
        void SetOrder(int order);
    }
}
