/*
 * Creates ParsingFileError instances for the factory interface, passing the name, code and
 * priority through unchanged.
 */
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class ParsingFileErrorFactory : IParsingFileErrorFactory
    {
        public IParsingFileError Create(string fileName, string errorCode, bool highPriority = false)
        {
            return new ParsingFileError(fileName, errorCode, highPriority);
        }
    }
}
