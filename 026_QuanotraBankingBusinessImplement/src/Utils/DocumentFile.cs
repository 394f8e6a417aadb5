/*
 * Immutable pair of a file name and an untyped document object, both fixed by the constructor.
 */
namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class DocumentFile
    {
        public DocumentFile(string fileName, object document)
        {
            FileName = fileName;
            Document = document;
        }

        public string FileName { get; }
        public object Document { get; }
    }
}
