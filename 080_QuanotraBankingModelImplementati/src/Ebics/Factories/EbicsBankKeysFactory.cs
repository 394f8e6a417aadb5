/*
 * Creates EbicsBankKeys by passing the four byte arrays straight through in the same order. No
 * converters are given to the base Factory.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsBankKeysFactory :
    Factory<IEbicsBankKeys, Implementation.Ebics.EbicsBankKeys>,
    IEbicsBankKeysFactory
  {
    public IEbicsBankKeys Create(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest)
    {
      return new Implementation.Ebics.EbicsBankKeys(e002Key, x002Key, e002Digest, x002Digest);
    }
  }
}
