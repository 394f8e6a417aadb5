/*
 * Event contract with one namespace string and the element id strings under it.
 */
namespace Quanotra.Banking.EventStore.Events
{
    public interface IElementsNotificationsAdded : IDomainEvent
    {
        public string Namespace { get; }

        string[] ElementsIds { get; }
    }
}
