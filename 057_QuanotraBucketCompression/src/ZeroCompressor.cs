/*
 * Identity compressor: writes the "zero" header and then the data unchanged.
 */
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.Compression
{
    public class ZeroCompressor : GenericCompressor
    {
        public ZeroCompressor()
            : base("zero")
        {
        }

        protected override IOutputStream CreateStream(IOutputStream output)
        {
            // Returning the header-wrapped output as is leaves the data uncompressed.
            return output;
        }

        protected override string[] GetHeaderArgs()
        {
            return null;
        }
    }
}
