using Quanotra.Utility.Ioc;
using System;
using System.Collections.Immutable;
using System.Reflection;

namespace Quanotra.Sync.Common
{
    /// <summary>
    /// This class handles registration of services
    /// </summary>
    public class ContainerClient : IResolver
    {
        public ContainerClient()
        {
            this.instances = ImmutableDictionary<Type, object>.Empty;
        }

        /// <summary>
        /// Resolves a service/interface to an instance
        /// </summary>
        /// <typeparam name="T"/>
        /// <returns>maybe instance</returns>
        public T Resolve<T>()
        {
            // Lookup is by the exact type argument, so an instance registered under an interface
            // is not found when asked for by its concrete class.
            if (this.instances.TryGetValue(typeof(T), out var result))
            {
                return (T)result;
            }

            throw new ArgumentException("Cannot find type " + typeof(T).FullName + " in container.");
        }


        /// <summary>
        /// Publish service by type
        /// </summary>
        /// <typeparam name="T"/>
        public void Register<T>(T instance)
        {
            var serviceType = typeof(T);

            // Only interface types are accepted as keys; registering by a concrete class fails
            // here.
            if (!serviceType.GetTypeInfo().IsInterface)
            {
                throw new ArgumentException("Type " + serviceType.FullName + " is not an interface.");
            }

            // Registering the same interface again replaces the earlier instance; the swap is
            // atomic, so concurrent registrations are not lost.
            ImmutableInterlocked.AddOrUpdate(ref this.instances, serviceType, instance, (k, v) => instance);
        }


        /// <summary>
        /// Immutable table of available services by interface type
        /// </summary>
        private ImmutableDictionary<Type, object> instances;
    }
}
