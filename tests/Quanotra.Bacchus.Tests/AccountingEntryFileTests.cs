/*
 * Exercises the accounting entry store and its data file. Entries are added, exported once so
 * their lines get exchange numbers, replaced, serialized and read back, then exported again to
 * check the text exchange format. A second test checks that an entry id already in the store is
 * refused, both singly and in a range.
 */
using System.Text;
using Quanotra.Bacchus;
using Xunit;

namespace Quanotra.Bacchus.Tests
{
	public class AccountingEntryFileTests
	{
		/// <summary>
		/// Each entry has two lines of the same amount, a credit on 1090 and a debit on 1020, dated
		/// day of March 2023, with piece P followed by the day.
		/// </summary>
		private static AccountingEntry Entry(string correlationId, int day, decimal amount)
		{
			var value = new EntryAmount(amount, 90m, "EUR");
			var vat = new EntryVatDetails("TN", 8.1m, 0);
			return new AccountingEntry(new EntryDate(2023, 3, day), "P" + day, new CorrelationId(correlationId),
				new AccountingEntryLine(new AccountId("1090"), AccountingEntryLineOperation.Credit, "[B] rent", value, vat, null, "G1", "1"),
				new AccountingEntryLine(new AccountId("1020"), AccountingEntryLineOperation.Debit, "[B] rent", value, vat, null, "G1", "1"));
		}

		[Fact]
		public void EntriesSurviveTheDataFileAndReachTheExchangeFile()
		{
			var store = new AccountingEntryStore(new AccountingEntryMap(new AccountingExchangeInfo(1)));
			var range = new AccountingDateRange(new EntryDate(2023, 1, 1), new EntryDate(2023, 12, 31));
			var file = new AccountingEntryFile("t1.crbdata", store, range, 1, 0x20000001);

			store.Add(Entry("tx1", 5, 100.5m));
			store.Add(Entry("tx2", 6, 20m));
			// This first export gives the lines their exchange numbers; its result is not checked.
			file.GetAccountingExchangeFile("crb", new AccountingExchangeSettings(EntryDate.MaxValue));

			// Numbers 1-4 were given out above. Same content under a new id keeps its exchange numbers; a duplicate correlation id is refused.
			store.Replace(store.Find(new CorrelationId("tx1")).EntryId, Entry("tx1", 5, 100.5m));
			Assert.Throws<InvalidOperationException>(() => store.Add(Entry("tx2", 7, 1m)));

			var json = BacchusSerializer.SerializeToUtf8Bytes(file, true);
			var read = BacchusSerializer.DeserializeFromUtf8<AccountingEntryFile>(json);

			Assert.Equal(file.UniqueFileId, read.UniqueFileId);
			Assert.Equal(range, read.Range);
			Assert.Equal(2, read.Store.Entries.Count);
			Assert.True(AccountingEntry.ContentEqual(store.Entries[0], read.Store.Entries[0]));

			// Exported with a cut-off of 6 March; the file path is built from the .crb name and
			// the range.
			var exchange = read.GetAccountingExchangeFile("/data/Acme.crb", new AccountingExchangeSettings(new EntryDate(2023, 3, 6)));
			var text = new StringBuilder();
			AccountingExchangeSerializer.Serialize(text, exchange);
			// The serializer ends lines with CRLF.
			var lines = text.ToString().Split("\r\n");

			Assert.EndsWith("Acme (01-01-2023 ~ 31-12-2023).ecb", exchange.ExchangeFilePath);
			Assert.Equal("#EXCHANGE\t1; \"Acme (01-01-2023 ~ 31-12-2023).ecb\"; 2", lines[2]);
			// This is the next free number after the four given out in the first export.
			Assert.Equal("#NEXT 5", lines[4]);
			// Tab-separated fields: date, exchange number, piece, account, C or D, the three
			// amount values, text, the three VAT values, an empty field, then G1 and 1.
			Assert.Equal("05.03.2023\t1\tP5\t1090\tC\t100.5 90 EUR\t[B] rent\tTN\t8.1\t0\t\tG1\t1", lines[5]);
			// The debit line of the same entry keeps number 3 from the first export.
			Assert.StartsWith("05.03.2023\t3\tP5\t1020\tD", lines[6]);
			// Only the 5 March entry is written; the 6 March entry is not in the output.
			Assert.Equal("#END", lines[7]);
		}

		[Fact]
		public void AnEntryIdAlreadyInTheStoreIsRefused()
		{
			var store = new AccountingEntryStore(new AccountingEntryMap(new AccountingExchangeInfo(1)));
			var entry = Entry("tx1", 5, 100.5m);
			// Same entry id as the first entry, but with a different date, piece and correlation
			// id.
			var sameId = new AccountingEntry(entry.EntryId, new EntryDate(2023, 3, 6), "P6", new CorrelationId("tx2"), entry.Lines);

			store.Add(entry);
			Assert.Throws<InvalidOperationException>(() => store.Add(sameId));
			// AddRange refuses the same id as well.
			Assert.Throws<InvalidOperationException>(() => store.AddRange([sameId]));

			store.Remove(entry.EntryId);
			// Removing by id leaves the store empty.
			Assert.Empty(store.Entries);
		}
	}
}
