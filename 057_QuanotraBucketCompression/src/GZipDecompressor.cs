/*
 * Builds the decompressing side for the "gzip" tag: an output whose callback decodes each incoming
 * stream through a gzip stream and forwards the plain bytes to the wrapped output.
 */
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;

using System.IO.Compression;

namespace Quanotra.Bucket.Compression
{
    internal class GZipDecompressor
    {
        internal static IOutputStream CreateOutput(IOutputStream output)
        {
            // A new gzip stream is created on each callback call.
            return Adapter.ToOutput(
                (stream, ct) =>
                    Adapter.Forward(
                        new GZipStream(stream, CompressionMode.Decompress),
                        output,
                        ct
                    )
                );
        }
    }
}
