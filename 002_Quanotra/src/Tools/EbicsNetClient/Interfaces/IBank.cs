namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// Ebics user connector for bank connection
    /// </summary>
    public interface IBank {
        /// <summary>
        /// The EBICS bank's host id
        /// </summary>
        string HostId { get; }

        /// <summary>
        /// The EBICS bank's url
        /// </summary>
        string Url { get; }

        /// <summary>
        ///  True if the EBICS bank uses certificates
        /// </summary>
        bool UseCertificate { get; }

        /// <summary>
        /// Name of bank
        /// </summary>
        string Name { get; }
    }
}
