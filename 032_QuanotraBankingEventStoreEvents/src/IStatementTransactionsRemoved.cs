/*
 * Event contract that lists the affected transactions as string pairs only.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementTransactionsRemoved : IDomainEvent
	{
		Tuple<string, string>[]		TransactionIds
		{
			get;
		}
	}
}
