namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// HPB result containing bank keys and keystore
    /// </summary>
    public interface IHPBResult {
        /// <summary>
        /// Bank keys usefull to secure transmissions
        /// </summary>
        IBankKeys BankKeys { get; }

        /// <summary>
        /// Keystore usefull to secure transmissions
        /// </summary>
        IKeyStore KeyStore { get; }
    }
}
