namespace Quanotra.Banking.EventStore.Events
{
	/// <summary>
	/// Event that turns reconciliation off; it carries only the base fields.
	/// </summary>
	public interface IReconciliationDisabled : IDomainEvent
	{
	}
}
