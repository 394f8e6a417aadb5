/*
 * Produces raw deflate-compressed output tagged "dflt", supplying the base class with a deflate
 * compression stream and no header arguments.
 */
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;

using System.IO.Compression;

namespace Quanotra.Bucket.Compression
{
    public class DeflateCompressor : GenericCompressor
    {
        //
        // Public Constructors
        //

        public DeflateCompressor()
            : base("dflt")
        {
        }

        //
        // Protected Methods
        //

        protected override IOutputStream CreateStream(IOutputStream output)
        {
            // Compressed bytes flow into the header-wrapped output that the base class passes in,
            // using the optimal compression level.
            return Adapter.ToOutput(new DeflateStream(Adapter.ToStream(output), CompressionLevel.Optimal));
        }

        protected override string[] GetHeaderArgs()
        {
            return null;
        }
    }
}
