using System;

namespace SOLRANEX.Core.Services
{
    /// <summary>
    /// Base of the services: subclasses name the type they are resolved by.
    /// </summary>
    public abstract class AService : IService
    {
        /// <summary>
        /// The type the service is resolved by.
        /// </summary>
        public abstract Type IService { get; }

        /// <summary>
        /// The index of the service within the Core IOC.
        /// </summary>
        public int Order { get; private set; }

        /// <summary>
        /// Portable unless a subclass says otherwise.
        /// </summary>
        public virtual ServiceType ServiceType => ServiceType.Portable;

        /// <summary>
        /// Sets the order; done by the Core IOC when it registers the service.
        /// </summary>
        public void SetOrder(int order)
        {
            Order = order;
        }
    }
}
