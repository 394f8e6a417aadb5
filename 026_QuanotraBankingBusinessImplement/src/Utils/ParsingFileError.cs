/*
 * Immutable record of a file that could not be parsed, holding its name, an error code and a
 * priority flag that defaults to false.
 */
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class ParsingFileError : IParsingFileError
    {
        public ParsingFileError(string fileName, string errorCode, bool highPriority = false)
        {
            FileName = fileName;
            ErrorCode = errorCode;
            HighPriority = highPriority;
        }

        /// <summary>
        /// Returns a new copy that differs only in its priority, leaving this instance unchanged.
        /// </summary>
        public IParsingFileError WithHighPriority(bool highPriority)
        {
            return new ParsingFileError(
                FileName,
                ErrorCode,
                highPriority);
        }

        public string FileName { get; }
        public string ErrorCode { get; }
        public bool HighPriority { get; }
    }
}
