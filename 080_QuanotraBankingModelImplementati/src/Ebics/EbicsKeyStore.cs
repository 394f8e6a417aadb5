/*
 * Holds a key store as a raw byte array, kept by reference and not copied.
 */
using Quanotra.Banking.Model.Ebics;
using Quanotra.Ebics;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsKeyStore :
    IEbicsKeyStore
  {
    public EbicsKeyStore(byte[] store)
    {
      this.Store = store;
    }

    public byte[] Store { get; }
  }
}
