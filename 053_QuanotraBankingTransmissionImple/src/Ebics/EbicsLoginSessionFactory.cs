/*
 * Builds EbicsLoginSession objects either from their parts or from JSON text, and writes them back
 * as JSON. Each factory makes two Json.NET settings objects once. Writing uses enum names, skips
 * null properties and uses the invariant culture. Reading also takes enum names and the invariant
 * culture, and adds a FactoryElementConverter for each of the user, partner, bank, bank keys and
 * key store interfaces, because Json.NET can't instantiate an interface type by itself.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
    internal sealed class EbicsLoginSessionFactory : IJsonSerializable<EbicsLoginSession>
    {

        private readonly JsonSerializerSettings SerializationSettings;
        private readonly JsonSerializerSettings DeserializationSettings;

        public EbicsLoginSessionFactory()
        {
            // Because nulls are skipped, a session without bank keys or a signing service is
            // written without those properties, and on reading the constructor receives null for
            // them.
            this.SerializationSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new List<JsonConverter>
                {
                    new StringEnumConverter()
                },
                Culture = CultureInfo.InvariantCulture
            };
            this.DeserializationSettings = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>
                {
                    new StringEnumConverter(),

                    new FactoryElementConverter<IEbicsUserFactory,      IEbicsUser>(),
                    new FactoryElementConverter<IEbicsPartnerFactory,   IEbicsPartner>(),
                    new FactoryElementConverter<IEbicsBankFactory,      IEbicsBank>(),
                    new FactoryElementConverter<IEbicsBankKeysFactory,  IEbicsBankKeys>(),
                    new FactoryElementConverter<IEbicsKeyStoreFactory,  IEbicsKeyStore>()
                },
                Culture = CultureInfo.InvariantCulture
            };
        }

        public EbicsLoginSession Create(IEbicsUser                  user,
                                        IEbicsPartner               partner,
                                        IEbicsBank                  bank,
                                        string                      password,
                                        string                      ebicsVersion,
                                        IEbicsBankSigningService    bankSigningService,
                                        IEbicsKeyStore              keyStore,
                                        IEbicsBankKeys              bankKeys)
        {
            return new EbicsLoginSession(user, partner, bank, password, ebicsVersion, bankSigningService, keyStore, bankKeys);
        }

        public EbicsLoginSession CreateFromJson(string json)
        {
            // Json.NET calls EbicsLoginSession's constructor with values from the JSON and uses
            // the converters above for the interface-typed arguments; the JSON text "null" yields
            // null.
            return JsonConvert.DeserializeObject<EbicsLoginSession>(json, this.DeserializationSettings);
        }

        public string ExportToJson(EbicsLoginSession element)
        {
            // Formatting.None writes the whole session as one compact line.
            return JsonConvert.SerializeObject(element, Formatting.None, this.SerializationSettings);
        }
    }
}
