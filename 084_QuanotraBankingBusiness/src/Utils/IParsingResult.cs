/*
 * Pairs parsed items with the files that were ignored during parsing; that list may be null.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Utils
{
    public interface IParsingResult<T>
    {
        IEnumerable<T> Items { get; }
        IEnumerable<IParsingFileError>? IgnoredFiles { get; }
    }
}
