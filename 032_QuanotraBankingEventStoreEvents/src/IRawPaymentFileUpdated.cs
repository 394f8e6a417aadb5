/*
 * Has the same shape as the creation event: an order Guid and raw byte content.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IRawPaymentFileUpdated : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
		
		
		byte[]						Content
		{
			get;
		}
	}
}
