using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Certificates {
    /// <summary>
    /// Software representation of the public keys of a bank
    /// This is a internal class, use IBankKeys interface
    /// </summary>
    internal class BankKeys : IBankKeys {
        /// <summary>
        /// The arrays are stored by reference, so changing them outside this object also changes
        /// its keys.
        /// </summary>
        public BankKeys(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest) {
            this.E002Key = e002Key;
            this.X002Key = x002Key;
            this.E002Digest = e002Digest;
            this.X002Digest = x002Digest;
        }

        public byte[] E002Key { get; }

        public byte[] X002Key { get; }

        public byte[] E002Digest { get; }

        public byte[] X002Digest { get; }
    }
}
