using Quanotra.Utility.Ioc;
using System;
using System.Collections.Immutable;
using System.Threading;
using System.Linq;

namespace Quanotra.Sync.Common
{
    /// <summary>
    /// This class handles registration of services
    /// </summary>
    public class ContainerServer : IResolver, IDisposable
    {
        /// <summary>
        /// The current application instance.
        /// </summary>
        public static ContainerServer Current
        {
            get { return current; }
        }

        public ContainerServer()
        {
            // Only one live instance is allowed; a second construction fails until Dispose clears
            // the static slot.
            if (Current != null)
            {
                throw new InvalidOperationException("Container.Current cannot be assigned twice.");
            }

            Interlocked.Exchange(ref current, this);
        }

        /// <summary>
        /// Resolves a service/interface to an instance
        /// </summary>
        /// <typeparam name="T"/>
        /// <returns>maybe instance</returns>
        public T Resolve<T>()
        {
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
            // Unlike ContainerClient, any type may be a key, and a repeat registration silently
            // replaces the old instance.
            ImmutableInterlocked.AddOrUpdate(ref this.instances, typeof(T), instance, (k, v) => instance);

        }

        /// <summary>
        /// Dispose the container
        /// </summary>
        public void Dispose()
        {
            // Every registered instance that implements IDisposable is disposed, including ones
            // that were created and are owned elsewhere.
            foreach (var disposable in this.instances.Values.OfType<IDisposable>())
            {
                disposable.Dispose();
            }

            // The table is emptied after disposal, so a later Resolve throws instead of returning
            // a disposed object.
            Interlocked.Exchange(ref this.instances, ImmutableDictionary<Type, object>.Empty);
            // Clearing the static slot lets a new container be created afterwards.
            Interlocked.Exchange(ref current, null);
        }


        private static ContainerServer current;
        /// <summary>
        /// Immutable table of available services by interface type
        /// </summary>
        private ImmutableDictionary<Type, object> instances = ImmutableDictionary<Type, object>.Empty;
    }
}
