/*
 * Hashes any object with SHA-256, as text or bytes, or with MD5.
 */
namespace Quanotra.Banking.Base.Crypto
{
    public interface IHashEncoder
    {
        string EncodeWithSha256(object obj);
        byte[] EncodeBytesWithSha256(object obj);
        string EncodeWithMD5(object obj);
    }
}
