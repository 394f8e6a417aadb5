/*
 * Exposes a key store as a single raw byte array.
 */
namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsKeyStore
    {
        byte[] Store { get; }
    }
}
