/*
 * Creates an IEventStore from a given user configuration.
 */
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.EventStore.ES
{
	public interface IEventStoreFactory
	{
		IEventStore Create(IUserConfig config);
	}
}
