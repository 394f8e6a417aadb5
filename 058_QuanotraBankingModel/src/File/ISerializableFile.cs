/*
 * A file name and its byte content, which can be turned back into an IFile.
 */
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Model.File
{
    public interface ISerializableFile
    {
        IFile ToFile();

        string FileName { get; }

        byte[] Content { get; }
    }
}
