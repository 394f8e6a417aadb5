/*
 * A titled letter, tied to a configuration, that writes itself to a stream.
 */
using System.IO;

namespace Quanotra.Ebics.Core.Interfaces
{
    public interface IInitLetter
    {
        void            WriteTo(Stream output);

        IConfiguration  Configuration { get; }
        string          Title { get; }
    }
}
