/*
 * Event contract carrying an order Guid and the file's content as raw bytes.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IRawPaymentFileCreated : IDomainEvent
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
