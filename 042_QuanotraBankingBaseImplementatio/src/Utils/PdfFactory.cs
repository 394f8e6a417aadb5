/*
 * Implements IPdfFactory; any call to CreateFromRawFiles throws NotImplementedException whatever
 * its arguments.
 */
namespace Quanotra.Banking.Base.Implementation.Utils
{
    using System.Collections.Generic;

    using Quanotra.Banking.Base.Utils;

    class PdfFactory : IPdfFactory
    {
        public IFile CreateFromRawFiles(string pdfName, IEnumerable<IFile> files, string encoding = null)
        {
            throw new System.NotImplementedException ("PdfFactory.CreateFromRawFile");
        }
    }
}
