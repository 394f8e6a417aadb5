/*
 * Event contract carrying only an array of transaction string pairs.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementTransactionsUnreconciliated : IDomainEvent
	{
		Tuple<string, string>[]		TransactionIds
		{
			get;
		}
	}
}
