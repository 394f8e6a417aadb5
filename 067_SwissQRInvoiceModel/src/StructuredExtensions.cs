using System;
using System.Collections.Generic;
using System.Linq;

namespace SwissQRInvoice.Model
{
    /// <summary>
    /// Helpers for the "a;b:c" item lists used in S1 conditions and VAT details.
    /// </summary>
    public static class StructuredExtensions
    {
        /// <summary>
        /// Given structured items (like S1 document reference) like one;two;three:4;five, iterates them giving Item1 and Item2.
        /// For those items without : values, give default second values items.
        /// </summary>
        public static IEnumerable<Tuple<string, string>> ExtractItems(this SwissQRInvoiceField items, string defaultSecondValue)
        {
            if (!string.IsNullOrWhiteSpace(items.Value))
            {
                foreach (var item in items.Value.Split(';'))
                {
                    if (item.Contains(":"))
                    {
                        // Items with more than one ":" are skipped silently.
                        var pair = item.Split(':');
                        if (pair.Count() == 2) // may be malformed
                            yield return Tuple.Create(pair[0], pair[1]);
                    }
                    else
                        yield return Tuple.Create(item, defaultSecondValue);
                }
            }
        }
    }
}
