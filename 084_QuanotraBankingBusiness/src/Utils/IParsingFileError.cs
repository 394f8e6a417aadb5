/*
 * Describes per-file parsing errors, each naming a file, an error code and a priority flag; the
 * factory's flag defaults to false, and WithHighPriority returns an error carrying the given flag.
 */
using System;
namespace Quanotra.Banking.Business.Utils
{
    public enum ParsingError
    {
        Unsupported, Invalid, MaximumSizeExceeded, CannotImport
    }

    public interface IParsingFileError
    {
        IParsingFileError WithHighPriority(Boolean highPriority);

        String FileName { get; }
        String ErrorCode { get; }
        Boolean HighPriority { get; }
    }

    public interface IParsingFileErrorFactory
    {
        IParsingFileError Create(String fileName, String errorCode, Boolean highPriority = false);
    }
}
