/*
 * Creates user, bank and partner entities and converts them to and from JSON through one shared
 * instance, created on first use. All conversions share one settings object whose enum converter
 * writes enum values as their names. Reading JSON back builds the internal concrete types through
 * their constructors, because the properties have no setters. Json.NET matches constructor
 * parameters to JSON properties by name, ignoring case, so the Identification property fills the
 * identification parameter.
 */
using Quanotra.Ebics.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Quanotra.Ebics.Entities
{
  public class EntitiesFactory
  {
    public static EntitiesFactory Instance
    {
      get
      {
        // Built on first access and reused for every later call.
        if (instance == null)
        {
          instance = new EntitiesFactory();
        }
        return instance;
      }
    }

    public IUser CreateUser(
      string identification,
      string partnerId,
      string name,
      string dn)
    {
      return new User(
        identification,
        partnerId,
        name,
        dn);
    }

    public IBank CreateBank(
      string hostId,
      string name,
      string url,
      bool useCertificate)
    {
      return new Bank(hostId, name, url, useCertificate);
    }

    public IPartner CreatePartner(
      string identification,
      string hostId)
    {
      return new Partner(
        identification,
        hostId);
    }

    public string ExportToJson(IUser user)
    {
      return JsonConvert
        .SerializeObject(user, this.Settings);
    }

    public string ExportToJson(IBank bank)
    {
      return JsonConvert
        .SerializeObject(bank, this.Settings);
    }

    public string ExportToJson(IPartner partner)
    {
      return JsonConvert
        .SerializeObject(partner, this.Settings);
    }

    public IUser UserFromJson(string userJson)
    {
      return
        JsonConvert
        .DeserializeObject<User>(userJson, this.Settings);
    }

    public IBank BankFromJson(string bankJson)
    {
      return
        JsonConvert
        .DeserializeObject<Bank>(bankJson, this.Settings);
    }

    public IPartner PartnerFromJson(string partnerJson)
    {
      return
        JsonConvert
        .DeserializeObject<Partner>(partnerJson, this.Settings);
    }

    private static EntitiesFactory instance;

    private readonly JsonSerializerSettings Settings;

    /// <summary>
    /// Private, so Instance is the only way to obtain a factory.
    /// </summary>
    private EntitiesFactory()
    {
      this.Settings = new JsonSerializerSettings()
      {
        Converters = new JsonConverter[] { new StringEnumConverter() }
      };
    }
  }
}
