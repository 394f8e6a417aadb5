/*
 * Merges existing EcxInfo entries with new ones covering the same year. The existing a.crp
 * instance is kept over the new entry of that name, c.crp is dropped because it is absent from the
 * new list, and b.crp is added once.
 */
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Xunit;

namespace Quanotra.Sync.Client.Cresus.Tests
{
    public class MergeEcxInfoTests
    {
        [Fact]
        public void Merge_KeepsTheSameNamedEntry_AndAddsAnOverlappingNewEntryOnce()
        {
            var year = new DateRange(new Date(2024, 1, 1), new Date(2024, 12, 31));
            var kept = new EcxInfo("a.crp", 11, year, index: 1);
            var replaced = new EcxInfo("c.crp", 12, year, index: 2);
            var added = new EcxInfo("b.crp", 0, year);

            var merged = MergeEcxInfo.Merge(new List<EcxInfo> { kept, replaced }, new[] { added, new EcxInfo("a.crp", 0, year) }, 2);

            Assert.Equal(new[] { kept, added }, merged);
        }
    }
}
