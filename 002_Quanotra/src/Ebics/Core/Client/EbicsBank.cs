/*
 * Holds one bank's connection settings plus its E002 and X002 public keys and digests. The
 * settings are fixed at construction and round-trip through BankParams. The keys and digests stay
 * at their defaults until SetBankKeys and SetDigests run, and Export leaves them out.
 */
using Quanotra.Ebics.Core.Interfaces;
using System.Security.Cryptography;

namespace Quanotra.Ebics.Core.Client
{
    public sealed class EbicsBank : IEbicsBank
    {
        public EbicsBank(string hostId, string url, string name, bool useCertificate)
        {
            Url = url;
            Name = name;
            HostId = hostId;
            UseCertificate = useCertificate;
        }

        public EbicsBank(BankParams parameter)
          : this(parameter.HostId, parameter.Url, parameter.Name, parameter.UseCertificate)
        {
        }

        public BankParams Export()
        {
            return new BankParams(HostId, Url, Name, UseCertificate);
        }

        /// <summary>
        /// Both keys are set in one call, so E002Key and X002Key always change together; SetDigests
        /// works the same way for the digests.
        /// </summary>
        public void SetBankKeys(RSAParameters e002Key, RSAParameters x002Key)
        {
            E002Key = e002Key;
            X002Key = x002Key;
        }

        public void SetDigests(byte[] e002Digest, byte[] x002Digest)
        {
            E002Digest = e002Digest;
            X002Digest = x002Digest;
        }

        public bool UseCertificate { get; }
        public string Url { get; }
        public string HostId { get; }
        public string Name { get; }
        public byte[] E002Digest { get; private set; }
        public byte[] X002Digest { get; private set; }
        public RSAParameters E002Key { get; private set; }
        public RSAParameters X002Key { get; private set; }
    }
}
