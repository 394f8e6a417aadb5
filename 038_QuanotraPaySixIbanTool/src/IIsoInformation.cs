/*
 * Included and excluded clearing lists with revision and format version; Match tests an iid, and
 * the content exports as a dictionary.
 */
using System.Collections.Generic;

namespace Quanotra.Pay.SixIbanTool
{
    public interface IIsoInformation
    {
        IReadOnlyList<string> IncludeClearings { get; }

        IReadOnlyList<string> ExcludeClearings { get; }

        int Revision { get; }

        int FormatVersion { get; }

        bool Match(string iid);

        Dictionary<string, object> GetContentAsDictionary();
    }
}
