using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.Compression.Model
{
    /// <summary>
    /// Wraps an output so that what is written to the returned stream reaches it compressed.
    /// </summary>
    public interface ICompressor
    {
        IOutputStream CompressTo(IOutputStream output);
    }
}
