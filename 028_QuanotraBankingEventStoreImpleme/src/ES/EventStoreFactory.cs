/*
 * Creates an EventStore for the given user configuration and wraps any failure during construction
 * in an EventStoreOperationException that keeps the original exception as its cause.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Exceptions;

namespace Quanotra.Banking.EventStore.Implementation.ES;

internal class EventStoreFactory : IEventStoreFactory
{
    public IEventStore Create(IUserConfig config)
    {
        try
        {
            return new EventStore(config);
        }
        catch (Exception ex)
        {
            throw new EventStoreOperationException($"Could not initialize the event store", ex);
        }
    }
}
