/*
 * Get-only wrapper that exposes a byte array as IKeyStore, keeping the caller's array reference.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Certificates
{
    internal class KeyStore : IKeyStore
    {
        public KeyStore(byte[] store)
        {
            this.Store = store;
        }

        public byte[] Store
        {
            get;
        }
    }
}
