/*
 * Event contract carrying only transaction string pairs, with the same shape as removal.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementTransactionsRestored : IDomainEvent
	{
		Tuple<string, string>[]		TransactionIds
		{
			get;
		}
	}
}
