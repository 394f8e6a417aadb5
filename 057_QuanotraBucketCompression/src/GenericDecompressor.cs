/*
 * Undoes GenericCompressor's output: a HeaderExtractor reads the header and passes it to
 * SelectDecompressor, which wraps the target output in a decoder chosen by the tag.
 */
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;

using System;

namespace Quanotra.Bucket.Compression
{
    public class GenericDecompressor : IDecompressor
    {
        public IOutputStream DecompressTo(IOutputStream output)
        {
            return new HeaderExtractor(output, SelectDecompressor);
        }

        private IOutputStream SelectDecompressor(
            string header,
            IOutputStream output
        )
        {
            // Only the first line selects the decoder, so "gzip\nx" picks gzip and any further
            // arguments are ignored here.
            var hints = header.Split('\n');
            var hint = hints[0];

            switch (hint)
            {
                case "zero":
                    // "zero" data was never compressed, so bytes pass straight through.
                    return output;

                case "gzip":
                    return GZipDecompressor.CreateOutput(output);

                case "dflt":
                    return DeflateDecompressor.CreateOutput(output);

                default:
                    // Unknown tags fail.
                    throw new NotImplementedException("No decompressor found for " + hint + ".");
            }
        }
    }
}
