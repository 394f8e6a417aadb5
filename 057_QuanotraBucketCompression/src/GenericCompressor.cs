/*
 * Base for compressors that prefix their output with a text header naming the format, which
 * GenericDecompressor reads to choose a decoder. Subclasses supply the tag, the compression stream
 * and optional header arguments; CompressTo stacks the compression stream on a HeaderInjector.
 */
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.Compression
{
    public abstract class GenericCompressor : ICompressor
    {
        //
        // Public Methods
        //

        public IOutputStream CompressTo(IOutputStream output)
        {
            // Because the injector sits beneath the compression stream, the header itself is not
            // compressed and can be read before a decoder is chosen.
            return CreateStream(new HeaderInjector(output, GetHeader()));
        }

        //
        // Protected Constructors
        //

        protected GenericCompressor(string name)
        {
            this.name = name;
        }

        //
        // Protected Methods
        //

        protected abstract IOutputStream CreateStream(IOutputStream output);

        protected string GetHeader()
        {
            string[] args = GetHeaderArgs();

            // With no arguments the header is just the tag, such as "gzip"; with arguments "a" and
            // "b" it becomes "gzip\na\nb".
            if ((args == null) || (args.Length == 0))
            {
                return name;
            }

            string separator = "\n";
            string data = string.Join(separator, args);

            return name + separator + data;
        }

        protected abstract string[] GetHeaderArgs();

        //
        // Private Fields
        //

        private readonly string name;
    }
}
