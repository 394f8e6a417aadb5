/*
 * Event contract with an array of namespace strings and a ChildrenDeleted flag.
 */
namespace Quanotra.Banking.EventStore.Events
{
    public interface INotificationsDeleted : IDomainEvent
    {
		public string[] Namespaces { get; }

		public bool ChildrenDeleted { get; }
    }
}
