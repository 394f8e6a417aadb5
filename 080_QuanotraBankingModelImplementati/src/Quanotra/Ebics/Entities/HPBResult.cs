/*
 * Pairs a bank keys object with a key store as one get-only result. Both references are stored
 * exactly as passed, with no null checks.
 */
namespace Quanotra.Ebics.Entities
{
    using Quanotra.Ebics.Interfaces;

    public class HPBResult : IHPBResult
    {
        public HPBResult(IBankKeys bankKeys, IKeyStore keyStore)
        {
            this.BankKeys = bankKeys;
            this.KeyStore = keyStore;
        }

        #region Implementation of IHPBResult

        public IBankKeys BankKeys { get; }
        public IKeyStore KeyStore { get; }

        #endregion
    }
}
