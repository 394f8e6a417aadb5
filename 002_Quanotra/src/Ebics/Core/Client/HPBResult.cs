/*
 * Pairs bank keys with key store bytes in two public, mutable fields.
 */
namespace Quanotra.Ebics.Core.Client
{
    public class HPBResult
    {
        public BankKeys BankKeys;
    public byte[] KeyStore;

    public HPBResult(BankKeys bankKeys, byte[] keyStore)
    {
      this.BankKeys = bankKeys;
      this.KeyStore = keyStore;
    }
  }
}
