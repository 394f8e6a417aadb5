/*
 * Event contract carrying nothing beyond its array of transaction string pairs.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementTransactionsReconciliated : IDomainEvent
	{
		Tuple<string, string>[]		TransactionIds
		{
			get;
		}
	}
}
