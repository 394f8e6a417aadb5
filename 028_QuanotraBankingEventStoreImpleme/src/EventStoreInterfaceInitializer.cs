/*
 * Binds IDomainEventFactory and IEventStoreFactory to their concrete implementations in
 * InterfaceProvider; each registration is a delegate that builds a new factory object every time
 * it is invoked.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Implementation.Events;
using Quanotra.Banking.EventStore.Implementation.ES;

namespace Quanotra.Banking.EventStore.Implementation
{
    public sealed class EventStoreInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IDomainEventFactory>(() => new DomainEventFactory());
            InterfaceProvider.Register<IEventStoreFactory>(() => new EventStoreFactory());
        }
    }
}
