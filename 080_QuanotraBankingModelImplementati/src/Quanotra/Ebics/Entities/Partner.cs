/*
 * Holds a partner's identification and host id as get-only values set by the constructor.
 * EntitiesFactory creates it and rebuilds it from JSON through that constructor.
 */
namespace Quanotra.Ebics.Entities
{
    using Quanotra.Ebics.Interfaces;

    internal class Partner : IPartner
    {
        public Partner(string identification, string hostId)
        {
            this.Identification = identification;
            this.HostId = hostId;
        }

        #region Implementation of IPartner

        public string Identification { get; }
        public string HostId { get; }

        #endregion
    }
}
