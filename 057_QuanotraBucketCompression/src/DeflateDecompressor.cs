/*
 * Builds the decompressing side for the "dflt" tag: an output whose callback inflates each
 * incoming stream through a deflate stream and forwards the result to the wrapped output.
 */
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;

using System.IO.Compression;

namespace Quanotra.Bucket.Compression
{
    internal class DeflateDecompressor
    {
        internal static IOutputStream CreateOutput(IOutputStream output)
        {
            // A new deflate stream is created on each callback call.
            return Adapter.ToOutput(
                (stream, ct) =>
                    Adapter.Forward(
                        new DeflateStream(stream, CompressionMode.Decompress),
                        output,
                        ct
                    )
                );
        }
    }
}
