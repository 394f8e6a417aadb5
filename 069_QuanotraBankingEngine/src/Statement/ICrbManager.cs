using Quanotra.Banking.Base.Utils;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Statement
{
    /// <summary>
    /// Reconciliation files of the accounting: the .crb document, its id and the exchange files.
    /// </summary>
    public interface ICrbManager
    {
        IFile NewCrbFile(string fileName, string documentId);
        string GetStoredDocumentId();
        string GetCrbFileDocumentId(string filePath);
        IEnumerable<IFile> GetExchangeFiles(string crbFilePath, string startingDate, bool all = false, bool empty = false);
    }
}
