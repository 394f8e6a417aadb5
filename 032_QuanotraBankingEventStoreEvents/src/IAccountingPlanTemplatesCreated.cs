/*
 * Event contract, extending IDomainEvent, that carries an array of accounting plan templates.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IAccountingPlanTemplatesCreated : IDomainEvent
	{
		IAccountingPlanTemplate[] Templates { get; }
	}
}
