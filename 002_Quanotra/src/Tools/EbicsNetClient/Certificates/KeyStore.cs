using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Certificates {
    /// <summary>
    /// Software representation of a key store
    /// This is a internal class, use IKeyStore interface
    /// </summary>
    internal class KeyStore : IKeyStore {
        /// <summary>
        /// A null store is accepted and is exposed as is through Store.
        /// </summary>
        public KeyStore(byte[] store) {
            this.Store = store;
        }

        public byte[] Store { get; }
    }
}
