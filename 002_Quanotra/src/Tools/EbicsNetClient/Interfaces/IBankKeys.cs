namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// Public keys of a bank
    /// </summary>
    public interface IBankKeys {
        /// <summary>
        /// Bank key for encryption
        /// </summary>
        byte[] E002Key { get; }

        /// <summary>
        /// Bank key for certification
        /// </summary>
        byte[] X002Key { get; }

        /// <summary>
        /// Bank key for encryption when use a hash
        /// </summary>
        byte[] E002Digest { get; }

        /// <summary>
        /// Bank key for certification when use a hash
        /// </summary>
        byte[] X002Digest { get; }
    }
}
