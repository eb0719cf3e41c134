/*
 * Static registry of lazily created services keyed by type: Register stores or replaces the Lazy
 * for T, and Get resolves it, running the factory on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.Common.Services.Infrastructure
{
    public static class ServiceManager
    {
        private static readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Lazy<object> service)
        {
            _services[typeof(T)] = service;
        }

        public static void Register<T>(Func<object> serviceFunc)
        {
            _services[typeof(T)] = new Lazy<object>(serviceFunc);
        }

        public static T Get<T>()
        {
            var type = typeof(T);

            Lazy<object> service;
            if (_services.TryGetValue(type, out service))
            {
                return (T)service.Value;
            }

            // No exact key: fall back to the first registered key that is a base type or interface
            // of T.
            var serviceKey = _services.Keys.FirstOrDefault(t => t.IsAssignableFrom(type));

            // If nothing matched, return default(T).
            return (serviceKey == null) ? default(T) : (T)_services[serviceKey].Value;
        }
    }
}
