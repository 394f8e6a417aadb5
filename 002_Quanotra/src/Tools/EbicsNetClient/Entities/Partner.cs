using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Entities {
    /// <summary>
    /// Software representation of a EBICS partner
    /// This is a internal class, use IPartner interface
    /// </summary>
    internal class Partner : IPartner {
        /// <summary>
        /// The parameter names must match the JSON keys Identification and HostId so
        /// PartnerFromJson can rebuild the object.
        /// </summary>
        public Partner(string identification, string hostId) {
            Identification = identification;
            HostId = hostId;
        }

        public string Identification { get; }

        public string HostId { get; }
    }
}
