/*
 * Checks how LineParser splits the semicolon-separated fields of exchange, out-file and info
 * lines. Quoted file names come back without quotes, numbers become size, protocol or flag, and
 * the date range is read either from the file name or from two date fields.
 */
using Obretec.Synchro.Model;
using Quanotra.Synchro.Exchange.Common;

namespace Quanotra.Synchro.Exchange.Common.Tests
{
    public class LineParserTests
    {
        [Fact]
        public void ParseExchange_ReadsRangeFromLastParenthesisWithoutQuotes()
        {
            // The name holds two parenthesised groups; only the last one, "(05-03-2024 ~
            // 31-12-2024)", gives the range, read as day-month-year.
            var (file, size, protocol, range) = LineParser.ParseExchange("#EXCHANGE\t3; \"Firm (old) (05-03-2024 ~ 31-12-2024).ecx\" ;1234", true);

            Assert.Equal("Firm (old) (05-03-2024 ~ 31-12-2024).ecx", file);
            Assert.Equal(1234, size);
            Assert.Equal(3, protocol);
            Assert.Equal(new DateRange(new Date(2024, 3, 5), new Date(2024, 12, 31)), range);
        }

        [Fact]
        public void ParseOutFileAndInfo_ReadFlagAndStatus()
        {
            var (range, vFile, flag) = LineParser.ParseOutFile("#OUTFILE\t1; 01.01.2023; 31.12.2023; \"out.ecs\"; 5; 2");
            Assert.Equal((new Date(2023, 1, 1), new Date(2023, 12, 31), "out.ecs", 2), (range.First, range.Last, vFile, flag));

            var info = LineParser.ParseInfo("#INFO\t1;x;Salaires (01-01-2023 ~ 31-12-2023).salx;99;1");
            Assert.Equal(FileStatus.Completed, info.fileStatus);
            // Without a fifth field, the status falls back to FileStatus.None.
            Assert.Equal(FileStatus.None, LineParser.ParseInfo("#INFO\t1;x;S (01-01-2023 ~ 31-12-2023).salx;99").fileStatus);
        }
    }
}
