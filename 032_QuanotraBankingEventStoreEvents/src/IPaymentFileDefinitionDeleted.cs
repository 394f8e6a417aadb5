/*
 * Event contract carrying only a Guid, which is exposed under the name OrderId.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentFileDefinitionDeleted : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
	}
}
