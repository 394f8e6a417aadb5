/*
 * Builds the internal BankKeys, KeyStore and Letters objects behind the certificate interfaces,
 * and hands every caller the same factory through Instance.
 */
using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Certificates {
    /// <summary>
    /// Create HBP related entities. Singleton Patern.
    /// </summary>
    public class CertificatesFactory {
        /// <summary>
        /// Stays null until Instance is first read, and is then reused for every later read.
        /// </summary>
        private static CertificatesFactory instance;

        /// <summary>
        /// The arrays are stored by reference, not copied, so later changes the caller makes to
        /// them show in the returned keys.
        /// </summary>
        public IBankKeys CreateBankKeys(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest) {
            return new BankKeys(e002Key, x002Key, e002Digest, x002Digest);
        }

        public IKeyStore CreateKeyStore(byte[] store) {
            return new KeyStore(store);
        }

        /// <summary>
        /// The first argument becomes the A005Letter property of the result.
        /// </summary>
        public ILetters CreateLetters(byte[] a002Letter, byte[] e002Letter, byte[] x002Letter) {
            return new Letters(a002Letter, e002Letter, x002Letter);
        }

        public static CertificatesFactory Instance {
            get {
                if (instance == null) {
                    instance = new CertificatesFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Private constructor for Singleton
        /// </summary>
        private CertificatesFactory() {
        }
    }
}
