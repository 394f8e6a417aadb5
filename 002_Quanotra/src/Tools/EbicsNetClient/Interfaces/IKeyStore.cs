namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// Key store of a client
    /// </summary>
    public interface IKeyStore {
        /// <summary>
        /// The generated keystore from a session creation
        /// </summary>
        byte[] Store { get; }
    }
}
