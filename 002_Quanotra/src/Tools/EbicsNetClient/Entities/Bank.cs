/*
 * Read-only holder for a bank connection's host id, name, URL and certificate flag, built by
 * EntitiesFactory.CreateBank or rebuilt from JSON by BankFromJson.
 */
using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Entities {
    internal class Bank : IBank {
        public Bank(string hostId, string name, string url, bool useCertificate) {
            HostId = hostId;
            Name = name;
            Url = url;
            UseCertificate = useCertificate;
        }

        public string HostId { get; }

        public string Url { get; }

        public bool UseCertificate { get; }

        public string Name { get; }
    }
}
