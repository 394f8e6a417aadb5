/*
 * Event of type EbicsExport. It carries the user, partner and host identifiers, a platform, an
 * optional bank signing flag (null when not given) and an archive file. All values are stored as
 * passed and are read-only afterward.
 */
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class EbicsExportEvent : Event
    {
        public EbicsExportEvent(string userId, string partnerId, string hostId, PlatformType platform, bool? useBankSigningService, IFile archive) : base(Api.Responses.EventType.EbicsExport)
        {
            UserId = userId;
            PartnerId = partnerId;
            HostId = hostId;
            Platform = platform;
            UseBankSigningService = useBankSigningService;
            Archive = archive;
        }

        public string UserId { get; }
        public string PartnerId { get; }
        public string HostId { get; }
        public PlatformType Platform { get; }
        public bool? UseBankSigningService { get; }
        public IFile Archive { get; }
    }
}
