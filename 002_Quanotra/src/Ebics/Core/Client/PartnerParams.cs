/*
 * Immutable snapshot of a partner id and host id, produced by EbicsPartner.Export and read back by
 * its constructor.
 */
namespace Quanotra.Ebics.Core.Client
{
    public sealed class PartnerParams
    {
        public PartnerParams(string partnerId, string hostId)
        {
            PartnerId = partnerId;
            HostId = hostId;
        }

        public string PartnerId { get; }
        public string HostId { get; }
    }
}
