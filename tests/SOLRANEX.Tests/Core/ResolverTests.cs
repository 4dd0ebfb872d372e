/*
 * Defines probe services for the Resolver's scan, all under IResolverProbe: two concrete ones, one
 * abstract and one without a parameterless constructor. The tests check that AutoLoad registers
 * only the two concrete ones, in order, and that an interface with no implementer resolves to
 * nothing.
 */
using System;
using System.Linq;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services;
using SOLRANEX.Core.Services.Application;
using Xunit;

namespace SOLRANEX.Tests.Core
{
    public interface IResolverProbe : IService
    {
    }

    public interface IUnregisteredProbe : IService
    {
    }

    public class ResolverProbeA : AService, IResolverProbe
    {
        public override Type IService => typeof(IResolverProbe);
    }

    public class ResolverProbeB : AService, IResolverProbe
    {
        public override Type IService => typeof(IResolverProbe);
    }

    /// <summary>
    /// Abstract, so AutoLoad cannot create it and must leave it out.
    /// </summary>
    public abstract class ResolverProbeAbstract : AService, IResolverProbe
    {
        public override Type IService => typeof(IResolverProbe);
    }

    /// <summary>
    /// Needs an int to be constructed, so AutoLoad has to skip it as well.
    /// </summary>
    public class ResolverProbeWithArgument : AService, IResolverProbe
    {
        public ResolverProbeWithArgument(int value)
        {
        }

        public override Type IService => typeof(IResolverProbe);
    }

    public class ResolverTests
    {
        [Fact]
        public void AutoLoad_RegistersConcreteServicesWithParameterlessConstructorsInOrder()
        {
            Resolver.AutoLoad();

            Assert.True(Resolver.IsSet);
            Assert.True(Resolver.IsRegistered<IResolverProbe>());
            var all = Resolver.ResolveAll<IResolverProbe>().ToList();
            // Only A and B, in declaration order; the abstract probe and the probe that needs an
            // argument are not registered.
            Assert.Equal(new[] { typeof(ResolverProbeA), typeof(ResolverProbeB) }, all.Select(s => s.GetType()));
            Assert.True(all[0].Order < all[1].Order);
            // Resolve returns the first instance from ResolveAll, the same object and not a new
            // one.
            Assert.Same(all[0], Resolver.Resolve<IResolverProbe>());
            Assert.IsType<ApplicationService>(Resolver.Resolve<IApplicationService>());
        }

        [Fact]
        public void Resolve_GivesNullAndResolveAllEmpty_WhenNothingIsRegistered()
        {
            Resolver.AutoLoad();

            Assert.False(Resolver.IsRegistered<IUnregisteredProbe>());
            // An interface with no registration gives null from Resolve and an empty list from
            // ResolveAll, with no exception.
            Assert.Null(Resolver.Resolve<IUnregisteredProbe>());
            Assert.Empty(Resolver.ResolveAll<IUnregisteredProbe>());
        }
    }
}
