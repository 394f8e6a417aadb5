/*
 * Checks that the Adapter helpers chain streams and outputs. A payload of 40000 characters plus a
 * tail must pass through gzip compression and decompression unchanged. A header added by
 * HeaderInjector must be read back by HeaderExtractor, which sends the payload to the output
 * chosen by its callback.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;
using Xunit;

namespace Quanotra.Utility.IO.Model.Tests
{
    public class AdapterTests
    {
        static readonly byte[] Payload = Encoding.UTF8.GetBytes(new string('x', 40000) + "end");

        [Fact]
        public async Task CompressThenDecompress_GivesBackThePayload()
        {
            var ct = CancellationToken.None;
            var result = new MemoryWriter();
            // Same plumbing as the bucket compressors: the decompressor pulls the buffered data,
            // the compressor pushes through a stream that writes into the next output.
            var decompress = Adapter.ToOutput((s, c) => Adapter.Forward(new GZipStream(s, CompressionMode.Decompress), result, c));
            // Compression writes into the decompressing output, so the data flows from payload to
            // compress, decompress and result in a single pass.
            var compress = Adapter.ToOutput(new GZipStream(Adapter.ToStream(decompress), CompressionLevel.Optimal));

            await new MemoryReader(Payload).CopyTo(compress, ct);

            Assert.Equal(Payload, result.ReadToEnd());
        }

        [Fact]
        public async Task HeaderInjectedIsExtracted()
        {
            var ct = CancellationToken.None;
            var a = new MemoryWriter();
            var b = new MemoryWriter();
            // The callback sends data whose header is "b" to b and anything else to the default a,
            // so a must stay empty.
            var extractor = new HeaderExtractor(a, (string header, IOutputStream output) => header == "b" ? b : output);

            await new MemoryReader(Payload).CopyTo(new HeaderInjector(extractor, "b"), ct);

            Assert.Equal("b", extractor.HeaderText);
            Assert.Equal(Payload, b.ReadToEnd());
            Assert.Empty(a.ReadToEnd());
        }
    }
}
