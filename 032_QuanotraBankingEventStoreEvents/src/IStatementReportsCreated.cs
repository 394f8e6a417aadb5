/*
 * Event contract carrying an array of IStatementReport objects.
 */
using Quanotra.Banking.Model.Statement;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementReportsCreated : IDomainEvent
	{
		IStatementReport[]			Reports
		{
			get;
		}
	}
}
