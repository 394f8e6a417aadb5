/*
 * Produces gzip-compressed output tagged "gzip", supplying the base class with a gzip compression
 * stream and no header arguments.
 */
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;

using System.IO.Compression;

namespace Quanotra.Bucket.Compression
{
    public class GZipCompressor : GenericCompressor
    {
        //
        // Public Constructors
        //

        public GZipCompressor()
            : base("gzip")
        {
        }

        //
        // Protected Methods
        //

        protected override IOutputStream CreateStream(IOutputStream output)
        {
            // The gzip stream writes into the header-wrapped output from the base class, so the
            // tag precedes the compressed bytes.
            return Adapter.ToOutput(new GZipStream(Adapter.ToStream(output), CompressionLevel.Optimal));
        }

        protected override string[] GetHeaderArgs()
        {
            return null;
        }
    }
}
