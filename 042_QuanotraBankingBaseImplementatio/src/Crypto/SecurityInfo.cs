using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Base.Implementation.Crypto
{
    /// <summary>
    /// Stores security informations
    /// </summary>
    internal class SecurityInfo : ISecurityInfo
    {
        //--- Constructor ---
        public SecurityInfo(string keyPath, string encryptionKey)
        {
            // Both values are also serialized with ExportToJson.
            this.KeyPath = keyPath;
            this.EncryptionKey = encryptionKey;
        }

        public ISecurityInfo WithKeyPath(string keyPath)
        {
            return new SecurityInfo(keyPath, this.EncryptionKey);
        }

        //--- Properties ---
        /// <summary>
        /// Path to the private key
        /// </summary>
        public string KeyPath { get; }
        /// <summary>
        /// Encryption key.
        /// </summary>
        public string EncryptionKey { get; }
    }
}
