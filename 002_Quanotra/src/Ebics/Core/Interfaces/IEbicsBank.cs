/*
 * Bank connection data plus the bank's E002 and X002 public keys and digests; each setter replaces
 * both keys or both digests together.
 */
using System.Security.Cryptography;

namespace Quanotra.Ebics.Core.Interfaces
{
    public interface IEbicsBank
    {
        bool UseCertificate { get; }

        string Url { get; }
        string HostId { get; }
        string Name { get; }

        byte[] E002Digest { get; }
        byte[] X002Digest { get; }

        RSAParameters E002Key { get; }
        RSAParameters X002Key { get; }

        void SetBankKeys(RSAParameters e002Key, RSAParameters x002Key);
        void SetDigests(byte[] e002Digest, byte[] x002Digest);
    }
}
