/*
 * Creates EbicsBank wrappers. The base Factory is given a LambdaConverter that rebuilds an IBank
 * by passing the JSON object's text to EntitiesFactory.Instance.BankFromJson, because Json.NET
 * cannot instantiate an interface by itself.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;
using Quanotra.Ebics.Entities;
using Quanotra.Ebics.Interfaces;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsBankFactory :
    Factory<IEbicsBank, Implementation.Ebics.EbicsBank>,
    IEbicsBankFactory
  {
    public EbicsBankFactory()
      : base
      (
        new LambdaConverter<IBank>((jo, serializer) => EntitiesFactory.Instance.BankFromJson(jo.ToString()))
      )
    { }

    public IEbicsBank Create(IBank bank)
    {
      return new Implementation.Ebics.EbicsBank(bank);
    }
  }
}
