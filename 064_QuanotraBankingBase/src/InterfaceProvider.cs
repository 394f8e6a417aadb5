/*
 * Acts as a static registry that maps an interface type to a lazily built implementation. Register
 * rejects non-interface types and stores an ObjectWrapper around the constructor. A second
 * registration for the same interface keeps the first, because the update delegate returns the
 * existing value. Provide returns the wrapper's cached instance, so callers share it, and throws
 * ArgumentException for an unregistered type.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace Quanotra.Banking.Base
{
    public static class InterfaceProvider
    {
        public static T Provide<T>()
        {
            if (implementations.TryGetValue(typeof(T), out var wrapper))
            {
                return (wrapper as ObjectWrapper<T>).Value;
            }

            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Type {0} has no implementation. Did you register it?", typeof(T).FullName));
        }

        public static void Register<T>(Func<T> constructor)
        {
            if (!typeof(T).GetTypeInfo().IsInterface)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Type {0} should be an interface.", typeof(T).FullName));
            }

            implementations.AddOrUpdate(typeof(T), new ObjectWrapper<T>(constructor), (k, v) => v);
        }

        static readonly ConcurrentDictionary<Type, object> implementations = new ConcurrentDictionary<Type, object>();
    }
}
