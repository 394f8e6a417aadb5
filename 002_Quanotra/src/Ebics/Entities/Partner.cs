/*
 * Immutable partner record linking a partner identification to a bank host ID, both set once.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Entities
{
  internal class Partner : IPartner
  {
    public Partner(string identification, string hostId)
    {
      this.Identification = identification;
      this.HostId = hostId;
    }

    public string Identification { get; }

    public string HostId { get; }
  }
}
