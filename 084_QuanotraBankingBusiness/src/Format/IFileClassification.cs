/*
 * Lists the formats that FormatExtensions recognizes by name, and the result shape every
 * classifier returns: files kept for parsing, and rejected files carried as parsing errors.
 */
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Utils;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Format
{
    public enum FileFormats
    {
        Pain001,
        Pain002,
        Pain008,
        Camt052,
        Camt053,
        Camt054,
        Tiff,
        V11,
        TarGz,
        Zip,
        Crp
    }

    public interface IFileClassification
    {
        IEnumerable<IFile> SupportedFiles { get; }
        IEnumerable<IParsingFileError> UnsupportedFiles { get; }
    }
}
