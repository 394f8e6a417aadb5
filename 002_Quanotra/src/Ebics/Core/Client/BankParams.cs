/*
 * Immutable snapshot of a bank's host id, URL, name and certificate flag; EbicsBank.Export
 * produces it and an EbicsBank constructor rebuilds a bank from it.
 */
namespace Quanotra.Ebics.Core.Client
{
    public sealed class BankParams
    {
        public BankParams(string hostId, string url, string name, bool useCertificate)
        {
            HostId = hostId;
            Url = url;
            Name = name;
            UseCertificate = useCertificate;
        }

        public string HostId { get; }
        public string Url { get; }
        public string Name { get; }
        public bool UseCertificate { get; }
    }
}
