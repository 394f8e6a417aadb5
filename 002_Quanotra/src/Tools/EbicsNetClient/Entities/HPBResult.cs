/*
 * Pairs bank keys with a key store as one read-only value, the shape IEbicsClient.SendHPBRequest
 * is declared to return.
 */
using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Entities {
    internal class HPBResult : IHPBResult {
        public HPBResult(IBankKeys bankKeys, IKeyStore keyStore) {
            BankKeys = bankKeys;
            KeyStore = keyStore;
        }

        public IBankKeys BankKeys { get; }

        public IKeyStore KeyStore { get; }
    }
}
