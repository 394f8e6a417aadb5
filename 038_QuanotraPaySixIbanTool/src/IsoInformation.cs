/*
 * Base for versioned ISO information. It splits the clearing list into included prefixes and
 * excluded ones marked by a leading "-", and Match tests an iid against them by ordinal prefix.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Pay.SixIbanTool
{
    public abstract class IsoInformation : IIsoInformation
    {
        public abstract Dictionary<string, object> GetContentAsDictionary();

        public IsoInformation(IEnumerable<string> clearings, int revision, int formatVersion)
        {
            // Entries starting with "-" go to the exclusion list without the dash; all others are
            // inclusions. A null clearings sequence throws here.
            IncludeClearings = clearings.Where(x => !x.StartsWith("-", StringComparison.Ordinal)).ToImmutableList();
            ExcludeClearings = clearings.Where(x => x.StartsWith("-", StringComparison.Ordinal)).Select(x => x.Substring(1)).ToImmutableList();
            Revision = revision;
            FormatVersion = formatVersion;
        }

        public IReadOnlyList<string> IncludeClearings { get; }

        public IReadOnlyList<string> ExcludeClearings { get; }

        public int Revision { get; }

        public int FormatVersion { get; }

        public bool Match(string iid)
        {
            // Exclusions are checked first and win. With clearings ["80", "-808"], "80812" gives
            // false and "80100" gives true. "90000" gives false because no inclusion matches it.
            if (ExcludeClearings.Any(clearing => iid.StartsWith(clearing, StringComparison.Ordinal)))
            {
                return false;
            }

            if (IncludeClearings.Any(clearing => iid.StartsWith(clearing, StringComparison.Ordinal)))
            {
                return true;
            }

            return false;
        }
    }
}
