/*
 * Single shared factory that wraps raw byte arrays in the internal BankKeys, KeyStore and Letters
 * classes, so code outside the assembly only sees the IBankKeys, IKeyStore and ILetters
 * interfaces. The private constructor leaves Instance as the only way to reach it, and the
 * instance is created on first access. The arrays are passed through by reference, not copied.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Certificates
{
    public class CertificatesFactory
    {

        public IBankKeys CreateBankKeys(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest)
        {
            return new BankKeys(e002Key, x002Key, e002Digest, x002Digest);
        }

        public IKeyStore CreateKeyStore(byte[] store)
        {
            return new KeyStore(store);
        }

        public ILetters CreateLetters(byte[] a002Letter, byte[] e002Letter, byte[] x002Letter)
        {
            return new Letters(a002Letter, e002Letter, x002Letter);
        }

        private static CertificatesFactory instance;  

        public static CertificatesFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CertificatesFactory();
                }
                return instance;
            }
        }

        private CertificatesFactory()
        {
        }


    }
}
