/*
 * Event contract that carries an array of accounting plan templates, with the same shape as the
 * created and obsolete events.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IAccountingPlanTemplatesUpdated : IDomainEvent
	{
		IAccountingPlanTemplate[] Templates { get; }
	}
}
