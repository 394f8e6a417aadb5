/*
 * Wraps a raw key-store byte array in an EbicsKeyStore. The base Factory is built without any
 * converters.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;
using Quanotra.Ebics;
using Newtonsoft.Json;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsKeyStoreFactory :
    Factory<IEbicsKeyStore, Implementation.Ebics.EbicsKeyStore>,
    IEbicsKeyStoreFactory
  {
    public IEbicsKeyStore Create(byte[] store)
    {
      return new Implementation.Ebics.EbicsKeyStore(store);
    }
  }
}
