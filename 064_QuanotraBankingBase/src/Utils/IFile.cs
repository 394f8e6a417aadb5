namespace Quanotra.Banking.Base.Utils
{
    /// <summary>
    /// A named file held in memory.
    /// </summary>
    public interface IFile
    {
        string FileName { get; }
        byte[] Content { get; }
    }
}
