/*
 * Event contract carrying only the order Guid of the removed raw file.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IRawPaymentFileDeleted : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
	}
}
