using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SOLRANEX.Core.Services;

namespace SOLRANEX.Core.IOC
{
    /// <summary>
    /// The Core IOC: holds one instance of every service found by <see cref="AutoLoad"/>.
    /// </summary>
    public static class Resolver
    {
        private static readonly Dictionary<Type, List<IService>> _Services = new Dictionary<Type, List<IService>>();

        /// <summary>
        /// True once <see cref="AutoLoad"/> has run.
        /// </summary>
        public static bool IsSet { get; private set; }

        /// <summary>
        /// Creates every concrete IService with a public parameterless constructor in the loaded
        /// assemblies that see the Core, ordered by assembly and type name, and registers it under
        /// its IService type and every interface it has that derives from IService. Any earlier
        /// registrations are dropped.
        /// </summary>
        public static void AutoLoad()
        {
            var core = typeof(IService).Assembly;
            var coreName = core.GetName().Name;
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (a == core || a.GetReferencedAssemblies().Any(r => r.Name == coreName)))
                .SelectMany(_GetTypes)
                .Where(t => t != null && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                            && typeof(IService).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.Assembly.GetName().Name, StringComparer.Ordinal)
                .ThenBy(t => t.FullName, StringComparer.Ordinal)
                .ToList();

            lock (_Services)
            {
                _Services.Clear();
                var order = 0;
                foreach (var type in types)
                {
                    IService service;
                    try
                    {
                        service = (IService)Activator.CreateInstance(type);
                    }
                    catch (Exception e)
                    {
                        // A service that cannot be built is left out; the others still load.
                        Console.Error.WriteLine($"[Resolver] {type.FullName} not loaded: {e.InnerException ?? e}");
                        continue;
                    }
                    service.SetOrder(order++);
                    var keys = type.GetInterfaces().Where(i => i != typeof(IService) && typeof(IService).IsAssignableFrom(i)).ToList();
                    if (service.IService != null && !keys.Contains(service.IService))
                    {
                        keys.Add(service.IService);
                    }
                    foreach (var key in keys)
                    {
                        if (!_Services.TryGetValue(key, out var list))
                        {
                            _Services[key] = list = new List<IService>();
                        }
                        list.Add(service);
                    }
                }
                IsSet = true;
            }
        }

        /// <summary>
        /// Whether a service is registered under <typeparamref name="T"/>.
        /// </summary>
        public static bool IsRegistered<T>()
        {
            lock (_Services)
            {
                return _Services.TryGetValue(typeof(T), out var list) && list.Count > 0;
            }
        }

        /// <summary>
        /// The first service registered under <typeparamref name="T"/>, or null when there is none.
        /// </summary>
        public static T Resolve<T>()
        {
            return ResolveAll<T>().FirstOrDefault();
        }

        /// <summary>
        /// Every service registered under <typeparamref name="T"/>, in order (empty when none).
        /// </summary>
        public static IEnumerable<T> ResolveAll<T>()
        {
            lock (_Services)
            {
                return _Services.TryGetValue(typeof(T), out var list) ? list.OfType<T>().ToList() : new List<T>();
            }
        }

        private static IEnumerable<Type> _GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }
}
