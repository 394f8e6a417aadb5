/*
 * Result object holding the bank keys together with a key store, both stored as passed.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Entities
{
  public class HPBResult : IHPBResult
  {
    public HPBResult(IBankKeys bankKeys, IKeyStore keyStore)
    {
      this.BankKeys = bankKeys;
      this.KeyStore = keyStore;
    }

    public IBankKeys BankKeys { get; }
    public IKeyStore KeyStore { get; }
  }
}
