/*
 * Zip writes the data as a zlib stream (header plus deflate) and Unzip inflates one back; they are
 * inverses.
 */
using System.IO;
using System.IO.Compression;

namespace Quanotra.Ebics.Core.Helpers
{
    /// <summary>
    /// EBICS order data compression (zlib).
    /// </summary>
    public static class Compression
    {
        public static byte[] Zip(byte[] data)
        {
            var output = new MemoryStream();
            // leaveOpen is true so output survives disposal, and disposal flushes the last block,
            // so ToArray must follow the using.
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
            {
                zlib.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        public static byte[] Unzip(byte[] data)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                zlib.CopyTo(output);
            }
            return output.ToArray();
        }
    }
}
