using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.Compression.Model
{
    /// <summary>
    /// Wraps an output so that compressed bytes written to the returned stream reach it expanded.
    /// </summary>
    public interface IDecompressor
    {
        IOutputStream DecompressTo(IOutputStream output);
    }
}
