/*
 * Exposes content both as a byte array and as a stream.
 */
using System.IO;

namespace Quanotra.Ebics.Core.Interfaces
{
    public interface IContentFactory
    {
        byte[]  Content { get; }
        Stream  Stream { get; }
    }
}
