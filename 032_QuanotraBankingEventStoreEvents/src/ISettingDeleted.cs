/*
 * Event contract that names the deleted setting only by its string key.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface ISettingDeleted : IDomainEvent
	{
		string						Key
		{
			get;
		}
	}
}
