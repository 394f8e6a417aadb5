/*
 * Checks two rules of DateRange. Ranges without an end overlap whichever is passed first, and
 * CompareTo orders two ranges with the same end but different starts in one direction only.
 */
using System;
using Quanotra.Mandate.Model.Date;
using Xunit;

namespace Quanotra.Sync.Client.Cresus.Tests
{
    public class DateRangeTests
    {
        [Fact]
        public void OpenEndedRanges_Overlap_AndRangesOrderOneWayOnly()
        {
            // Date.Empty as the end leaves the range open.
            var from2023 = new DateRange(new Date(2023, 6, 1), Date.Empty);
            var from2024 = new DateRange(new Date(2024, 1, 1), Date.Empty);
            Assert.True(DateRange.Overlap(from2024, from2023));
            Assert.True(DateRange.Overlap(from2023, from2024));

            // Same end, other start: neither is newer, yet only one sorts first.
            var year = new DateRange(new Date(2024, 1, 1), new Date(2024, 12, 31));
            var half = new DateRange(new Date(2024, 7, 1), new Date(2024, 12, 31));
            Assert.NotEqual(0, year.CompareTo(half));
            Assert.Equal(-Math.Sign(year.CompareTo(half)), Math.Sign(half.CompareTo(year)));
        }
    }
}
