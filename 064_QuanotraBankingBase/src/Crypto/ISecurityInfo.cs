namespace Quanotra.Banking.Base.Crypto
{
    /// <summary>
    /// Key file path and the Base64 AES key that encrypts the bodies exchanged with the front end.
    /// </summary>
    public interface ISecurityInfo
    {
        string KeyPath { get; }
        string EncryptionKey { get; }
        ISecurityInfo WithKeyPath(string keyPath);
    }
}
