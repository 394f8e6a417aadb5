/*
 * Get-only holder for a bank's E002 and X002 key bytes and their digests, set once by the
 * constructor. The arrays are kept by reference, so later changes the caller makes to them show
 * through the getters.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Certificates
{
    internal class BankKeys : IBankKeys
    {
        public BankKeys(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest)
        {
            this.E002Key    = e002Key;
            this.X002Key    = x002Key;
            this.E002Digest = e002Digest;
            this.X002Digest = x002Digest;
        }

        public byte[] E002Key
        {
            get;
        }

        public byte[] X002Key
        {
            get;
        }

        public byte[] E002Digest
        {
            get;
        }

        public byte[] X002Digest
        {
            get;
        }
    }
}
