/*
 * Parses semicolon-separated text records into tuples of a quoted file name, a size, a protocol
 * number, a date range and a status or flag. ParseExchange and ParseInfo read the date range from
 * the last parenthesised group of the file name, while ParseOutFile reads dotted dates from their
 * own fields. The methods share no state, and malformed input throws from indexing or int.Parse
 * rather than being reported.
 */
using System;
using System.Globalization;
using System.Linq;
using Obretec.Synchro.Model;

namespace Quanotra.Synchro.Exchange.Common
{
    public static class LineParser
    {
        public static (string str, long size, int protocol, DateRange dateRange) ParseExchange(string str, bool readRange)
        {
            if (str is null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            string[] strParts = str.Split(';');
            // The protocol is the text after the first tab in field 0, so a field 0 without a tab
            // throws IndexOutOfRangeException.
            string modif = strParts[0].Split('\t')[1];
            var protocol = int.Parse(modif, CultureInfo.InvariantCulture);

            // Names are written between quotes; the quotes are not part of the name.
            string file = strParts[1].Trim().Trim('"');

            string size = strParts[2];
            var fileSize = long.Parse(size, CultureInfo.InvariantCulture);

            // When readRange is false the default range is returned unchanged.
            var dateRange = default(DateRange);

            if (readRange)
            {
                // Only the last "(" counts, so for "a (b) (1-2-2020 ~ 3-4-2020)" the range part is
                // "1-2-2020 ~ 3-4-2020)", which the next line splits into "1-2-2020" and
                // "3-4-2020".
                string[] dParts = file.Trim().Split("(");
                string d = dParts[dParts.Length - 1];
                string[] d2 = d.Split("~").Select(s => s.Split(")")[0].Trim()).ToArray();
                int[] dte1 = d2[0].Split('-').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                int[] dte2 = d2[1].Split('-').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();

                // The three dash-separated parts are passed to Date in reverse order, last part
                // first.
                var date1 = new Date(dte1[2], dte1[1], dte1[0]);
                var date2 = new Date(dte2[2], dte2[1], dte2[0]);
                dateRange = new DateRange(date1, date2);
            }

            return (file.Trim(), fileSize, protocol, dateRange);
        }

        public static (DateRange param, string vFile, int flag) ParseOutFile(string str)
        {
            if (str is null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            string[] strParts = str.Split(';');
            // Field 0 is ignored here, and the two dates are dot-separated rather than
            // dash-separated.
            int[] d1 = strParts[1].Split('.').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            int[] d2 = strParts[2].Split('.').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var date1 = new Date(d1[2], d1[1], d1[0]);
            var date2 = new Date(d2[2], d2[1], d2[0]);
            var dateRange = new DateRange(date1, date2);
            string vFile = strParts[3].Trim().Trim('"');

            // The flag comes from an optional sixth field and is 0 when that field is absent;
            // field 4 is never read.
            int flag = 0;
            if (strParts.Length >= 6)
            {
                flag = int.Parse(strParts[5], CultureInfo.InvariantCulture);
            }

            return (dateRange, vFile, flag);
        }

        public static (string str, long size, DateRange dateRange, int protocol, FileStatus fileStatus) ParseInfo(string str)
        {
            if (str is null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            string[] strParts = str.Split(';');
            string modif = strParts[0].Split('\t')[1];
            var protocol = int.Parse(modif, CultureInfo.InvariantCulture);

            // In info records the name sits in field 2 and the size in field 3, one field later
            // than in exchange records.
            var file = strParts[2].Trim().Trim('"');
            string[] dParts = file.Split("(");
            string d = dParts[dParts.Length - 1];
            string[] d2 = d.Split("~").Select(s => s.Split(")")[0].Trim()).ToArray();
            int[] dte1 = d2[0].Split('-').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            int[] dte2 = d2[1].Split('-').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var date1 = new Date(dte1[2], dte1[1], dte1[0]);
            var date2 = new Date(dte2[2], dte2[1], dte2[0]);
            var dateRange = new DateRange(date1, date2);

            string size = strParts[3];
            var fileSize = long.Parse(size, CultureInfo.InvariantCulture);

            var fileStatus = FileStatus.None;
            // Only a record with exactly five fields sets a status: any nonzero value gives
            // Completed, and longer or shorter records stay None.
            if (strParts.Length == 5)
            {
                var state = int.Parse(strParts[4], CultureInfo.InvariantCulture);
                if (state != 0)
                {
                    fileStatus = FileStatus.Completed;
                }
            }

            return (file, fileSize, dateRange, protocol, fileStatus);
        }
    }
}
