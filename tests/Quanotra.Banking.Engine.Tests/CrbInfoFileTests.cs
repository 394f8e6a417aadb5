/*
 * Builds a CrbInfoFile through its immutable With methods, round-trips it through
 * BacchusSerializer, and checks that the document id, plan infos, update flags and entry file
 * infos survive. It also checks that the Without methods return the same instance for unknown ids
 * and really remove a known entry file.
 */
using System.Collections.Immutable;
using Quanotra.Bacchus;
using Quanotra.Banking.Engine.Statement;
using Xunit;

namespace Quanotra.Banking.Engine.Tests
{
	public class CrbInfoFileTests
	{
		[Fact]
		public void InfoFileKeepsPlansFilesAndUpdatedPeriodsThroughItsJson()
		{
			var range = new AccountingDateRange(new EntryDate(2024, 1, 1), new EntryDate(2024, 12, 31));
			var store = new AccountingEntryStore(new AccountingEntryMap(new AccountingExchangeInfo(1)));
			var plan = new CrbPlanInfo(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), "/c/Acme.cre", "CHF", new[] { "EUR" }, false, new[] { new PlanInfoPeriod("1", new DateTime(2024, 1, 1)) });

			var info = new CrbInfoFile("doc", new List<AccountingEntryFileInfo>(), ImmutableDictionary<string, CrbPlanInfo>.Empty, ImmutableDictionary<string, bool>.Empty)
				.WithPlanInfo("Tpl-A", plan)
				.WithNewEntryFile(new AccountingEntryFile("Tpl-A.crbdata", store, range, 1, 0x20000002))
				.WithPeriodUpdated("Tpl-A.crbdata")
				.WithPeriodUpdated("Tpl-B.crbdata")
				.WithPeriodReleased("Tpl-B.crbdata");

			// Tpl-A stays marked as updated, while Tpl-B, released after being updated, must read
			// false after the round trip. The entry file keeps its path, range and exchange id 1.
			var read = BacchusSerializer.DeserializeFromUtf8<CrbInfoFile>(BacchusSerializer.SerializeToUtf8Bytes(info, true));

			Assert.Equal("doc", read.CrbDocumentId);
			Assert.Equal(new PlanInfoPeriod("1", new DateTime(2024, 1, 1)), Assert.Single(read.PlanInfos["Tpl-A"].Periods));
			Assert.Equal("EUR", Assert.Single(read.PlanInfos["Tpl-A"].ForeignCurrencies));
			Assert.True(read.UpdateInfos["Tpl-A.crbdata"]);
			Assert.False(read.UpdateInfos["Tpl-B.crbdata"]);
			var entry = Assert.Single(read.EntryInfos);
			Assert.Equal(("Tpl-A.crbdata", range, 1), (entry.Path, entry.Range, entry.ExchangeId));

			// Unknown ids leave the same instance, so callers can tell nothing changed.
			Assert.Same(read, read.WithoutPlanInfo("Tpl-X").WithoutPeriod("Tpl-X.crbdata"));
			// Removing the only entry file leaves EntryInfos empty.
			Assert.Empty(read.WithoutEntryFile("Tpl-A.crbdata").EntryInfos);
		}
	}
}
