/*
 * Event contract carrying only an array of transaction string pairs.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementTransactionsDeleted : IDomainEvent
	{
		Tuple<string, string>[]		TransactionIds
		{
			get;
		}
	}
}
