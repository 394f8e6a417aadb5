/*
 * Encrypts text to bytes and decrypts bytes back to text, keyed by an ISecurityInfo.
 */
namespace Quanotra.Banking.Base.Crypto
{
    public interface ISymmetricEncryption
    {
        byte[] EncryptText(string plainText, ISecurityInfo securityInfo);
        string DecryptBytes(byte[] encryptedBytes, ISecurityInfo securityInfo);
    }
}
