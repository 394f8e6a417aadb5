/*
 * Event contract that carries only the string ids of accounting plan templates, not the templates
 * themselves.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IAccountingPlanTemplatesDeleted : IDomainEvent
	{
		string[] TemplateIds { get; }
	}
}
