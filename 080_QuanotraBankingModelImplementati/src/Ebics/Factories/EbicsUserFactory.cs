/*
 * Creates EbicsUser objects, and gives the base Factory a LambdaConverter that rebuilds the IUser
 * by sending the JSON object's text to EntitiesFactory.Instance.UserFromJson. Create needs a
 * non-null user, because EbicsUser reads PartnerId and Name from it.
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
  internal class EbicsUserFactory :
    Factory<IEbicsUser, Implementation.Ebics.EbicsUser>,
    IEbicsUserFactory
  {
    public EbicsUserFactory()
      : base
      (
        new LambdaConverter<IUser>((jo, serializer) => EntitiesFactory.Instance.UserFromJson(jo.ToString()))
      )
    { }


    public IEbicsUser Create(string identification, string email, string organization, string country, IUser user)
    {
      return new Implementation.Ebics.EbicsUser(identification, email, organization, country, user);
    }
  }
}
