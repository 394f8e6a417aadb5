/*
 * Keeps accounting entries; Find returns the entry of a source correlation id, or null.
 */
namespace Quanotra.Bacchus
{
	public interface IAccountingEntryStore
	{
		void Add(AccountingEntry entry);

		void Replace(EntryId oldEntryId, AccountingEntry newEntry);

		void Remove(EntryId entryId);

		AccountingEntry? Find(CorrelationId sourceCorrelationId);
	}
}
