/*
 * Declares a contract combining several input files into one named PDF file, with an optional
 * encoding defaulting to null.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Base.Utils
{
    public interface IPdfFactory
    {
        IFile CreateFromRawFiles(string pdfName, IEnumerable<IFile> files, string encoding = null);
    }
}
