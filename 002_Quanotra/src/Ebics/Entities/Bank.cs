/*
 * Immutable bank record: host ID, display name, endpoint URL and a flag saying whether the bank
 * works with certificates, all set once by the constructor.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Entities
{
  internal class Bank : IBank
  {
    public Bank(
      string hostId,
      string name,
      string url,
      bool useCertificate)
    {
      this.HostId = hostId;
      this.Name = name;
      this.Url = url;
      this.UseCertificate = useCertificate;
    }

    public string HostId { get; }

    public string Url { get; }

    public bool UseCertificate { get; }

    public string Name { get; }
  }
}
