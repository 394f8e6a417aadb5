/*
 * Wraps a file name and its bytes as an in-memory IFile.
 */
namespace Quanotra.Banking.Base.Utils
{
    public interface IFileFactory
    {
        IFile Create(string fileName, byte[] content);
    }
}
