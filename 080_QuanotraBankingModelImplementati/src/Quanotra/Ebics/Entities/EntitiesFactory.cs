/*
 * Builds user, bank and partner entities behind their interfaces and converts them to and from
 * JSON. One lazily created instance holds a single serializer settings object that every export
 * and import call shares. Those settings write enums as their names rather than their numbers.
 * Imports deserialize into the internal concrete classes, which have get-only properties and one
 * public constructor each. Json.NET therefore fills them by matching JSON property names to that
 * constructor's parameter names.
 */
namespace Quanotra.Ebics.Entities
{
    using Quanotra.Ebics.Interfaces;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class EntitiesFactory
    {
        public IUser CreateUser(string identification, string partnerId, string name, string dn)
        {
            return new User(identification, partnerId, name, dn);
        }

        public IBank CreateBank(string hostId, string name, string url, bool useCertificate)
        {
            return new Bank(hostId, name, url, useCertificate);
        }

        public IPartner CreatePartner(string identification, string hostId)
        {
            return new Partner(identification, hostId);
        }

        /// <summary>
        /// Json.NET serializes the runtime type, so every public property of the concrete object is
        /// written, not only the members of IUser.
        /// </summary>
        public string ExportToJson(IUser user)
        {
            return JsonConvert.SerializeObject(user, this.Settings);
        }

        public string ExportToJson(IBank bank)
        {
            return JsonConvert.SerializeObject(bank, this.Settings);
        }

        public string ExportToJson(IPartner partner)
        {
            return JsonConvert.SerializeObject(partner, this.Settings);
        }

        /// <summary>
        /// Returns the concrete User typed as IUser; the JSON text "null" yields null.
        /// </summary>
        public IUser UserFromJson(string userJson)
        {
            return JsonConvert.DeserializeObject<User>(userJson, this.Settings);
        }

        public IBank BankFromJson(string bankJson)
        {
            return JsonConvert.DeserializeObject<Bank>(bankJson, this.Settings);
        }

        public IPartner PartnerFromJson(string partnerJson)
        {
            return JsonConvert.DeserializeObject<Partner>(partnerJson, this.Settings);
        }

        /// <summary>
        /// Creates the instance on first read and returns the same object on every later read.
        /// </summary>
        public static EntitiesFactory Instance
        {
            get
            {
                if (EntitiesFactory.instance == null)
                {
                    EntitiesFactory.instance = new EntitiesFactory();
                }
                return EntitiesFactory.instance;
            }
        }

        /// <summary>
        /// Private, so the settings are built once and callers reach the factory only through
        /// Instance.
        /// </summary>
        private EntitiesFactory()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // With this converter an enum property is written as its member name instead of its
            // underlying integer.
            settings.Converters = new JsonConverter[] { new StringEnumConverter() };
            this.Settings = settings;
        }

        private readonly JsonSerializerSettings Settings;

        private static EntitiesFactory instance;
    }
}
