/*
 * Pairs the items that parsed with errors for the files that were ignored. Both sequences are
 * stored as passed, with no enumeration here.
 */
using System.Collections.Generic;
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class ParsingResult<T> : IParsingResult<T>
    {
        public ParsingResult(
            IEnumerable<T> items,
            IEnumerable<IParsingFileError> ignoredFiles)
        {
            Items = items;
            IgnoredFiles = ignoredFiles;
        }

        public IEnumerable<T> Items { get; }
        public IEnumerable<IParsingFileError> IgnoredFiles { get; }
    }
}
