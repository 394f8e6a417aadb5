/*
 * Event contract carrying a single string document identifier named CrbDocumentId.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IReconciliationEnabled : IDomainEvent
	{
		string						CrbDocumentId
		{
			get;
		}
	}
}
