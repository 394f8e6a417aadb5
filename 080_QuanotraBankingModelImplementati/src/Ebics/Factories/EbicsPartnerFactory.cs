/*
 * Creates EbicsPartner wrappers. Its LambdaConverter turns a JSON object for an IPartner back into
 * an entity by handing the object's text to EntitiesFactory.Instance.PartnerFromJson, without
 * using the serializer it is given.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;
using Quanotra.Ebics;
using Quanotra.Ebics.Entities;
using Quanotra.Ebics.Interfaces;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.Model.Implementation.Ebics.Factories
{
  internal class EbicsPartnerFactory :
    Factory<IEbicsPartner, Implementation.Ebics.EbicsPartner>,
    IEbicsPartnerFactory
  {
    public EbicsPartnerFactory()
      : base
      (
        new LambdaConverter<IPartner>((jo, serializer) => EntitiesFactory.Instance.PartnerFromJson(jo.ToString()))
      )
    { }

    public IEbicsPartner Create(IPartner partner)
    {
      return new Implementation.Ebics.EbicsPartner(partner);
    }
  }
}
