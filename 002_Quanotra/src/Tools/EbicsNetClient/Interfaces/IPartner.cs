namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// Ebics partner for bank connection
    /// </summary>
    public interface IPartner {
        /// <summary>
        /// The EBICS partner's id
        /// </summary>
        string Identification { get; }

        /// <summary>
        /// The Ebics's host id
        /// </summary>
        string HostId { get; }
    }
}
