using Quanotra.Tools.EbicsNetClient.Interfaces;
using Quanotra.Tools.EbicsNetClient.Session;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Quanotra.Tools.EbicsNetClient.Entities {
    /// <summary>
    /// Factory used to serialize and desirialize entities to and from JSON.
    /// Uses singleton pattern as it only wraps NewtonSoft.Json library
    /// </summary>
    public class EntitiesFactory {
        /// <summary>
        /// Created lazily without a lock, so two threads reading Instance at the same time can each
        /// build their own factory.
        /// </summary>
        private static EntitiesFactory instance;
        /// <summary>
        /// Shared by every export and import call, so JSON written here is read back with the same
        /// converters.
        /// </summary>
        private readonly JsonSerializerSettings Settings;

        /// <summary>
        /// Create a new ebics user
        /// </summary>
        /// <param name="identification">Unique identifier of the Ebics user</param>
        /// <param name="partnerId">Unique identifier of the parner of this user</param>
        /// <param name="name">n attribute of the user's Distinguished Name (DN)</param>
        /// <param name="dn">Distinguished Name of user</param>
        /// <returns>An IUser interface</returns>
        public IUser CreateUser(string identification, string partnerId, string name, string dn) {
            // Takes a ready distinguished name, unlike IEbicsClient.CreateUser, which takes email,
            // country and organization.
            return new User(identification, partnerId, name, dn);
        }

        /// <summary>
        /// Create a new EBICS bank connector
        /// </summary>
        /// <param name="hostId">Unique identifier of the bank</param>
        /// <param name="name">Name of bank</param>
        /// <param name="url">URL to the HTTP server of the bank for EBICS</param>
        /// <param name="useCertificate">Define if the bank is compatible with EBICS H005</param>
        /// <returns>An IBank interface</returns>
        public IBank CreateBank(string hostId, string name, string url, bool useCertificate) {
            // Name comes before url here, as in the Bank constructor.
            return new Bank(hostId, name, url, useCertificate);
        }

        /// <summary>
        /// Create a new ebics partner
        /// </summary>
        /// <param name="identification">Unique identifiezr of the partner</param>
        /// <param name="hostId">Unique identfiers of the bank behind this partner</param>
        /// <returns>An IPartner interface</returns>
        public IPartner CreatePartner(string identification, string hostId) {
            return new Partner(identification, hostId);
        }

        /// <summary>
        /// Export a user to JSON 
        /// </summary>
        /// <param name="user">The user to serialize</param>
        /// <returns>A Json string</returns>
        public string ExportToJson(IUser user) {
            // Enums are written as names because Settings includes StringEnumConverter.
            return JsonConvert.SerializeObject(user, this.Settings);
        }

        /// <summary>
        /// Export a bank connector to JSON
        /// </summary>
        /// <param name="bank">The bank connector to serialize</param>
        /// <returns>A Json string</returns>
        public string ExportToJson(IBank bank) {
            return JsonConvert.SerializeObject(bank, this.Settings);
        }

        /// <summary>
        /// Export a partner to JSON
        /// </summary>
        /// <param name="partner">The partner to serialize</param>
        /// <returns>A Json string</returns>
        public string ExportToJson(IPartner partner) {
            return JsonConvert.SerializeObject(partner, this.Settings);
        }

        /// <summary>
        /// Export a session to JSON
        /// </summary>
        /// <param name="session">The session to serialize</param>
        /// <returns>A Json string</returns>
        public string ExportToJson(ISession session) {
            // The Type field is written as "Java", which SessionFromJson needs to restore the
            // session.
            return JsonConvert.SerializeObject(session, this.Settings);
        }

        /// <summary>
        /// Recreate a Ebics Nos user from a Json string
        /// </summary>
        /// <param name="userJson">Json string of user</param>
        /// <returns>User interface representing the given Json string</returns>
        public IUser UserFromJson(string userJson) {
            // Newtonsoft fills the getter-only properties by matching constructor parameter names
            // to the JSON keys, so property names and constructor parameter names must stay
            // aligned.
            return JsonConvert.DeserializeObject<User>(userJson, this.Settings);
        }

        /// <summary>
        /// Recreate a Ebics Nos bank connector from a Json string
        /// </summary>
        /// <param name="bankJson">Json string of bank connector</param>
        /// <returns>Bank connector interface representing the given Json string</returns>
        public IBank BankFromJson(string bankJson) {
            return JsonConvert.DeserializeObject<Bank>(bankJson, this.Settings);
        }

        /// <summary>
        /// Recreate a Ebics Nos partner from a Json string
        /// </summary>
        /// <param name="partnerJson">Json string of partner</param>
        /// <returns>Partner connector interface representing the given Json string</returns>
        public IPartner PartnerFromJson(string partnerJson) {
            return JsonConvert.DeserializeObject<Partner>(partnerJson, this.Settings);
        }

        /// <summary>
        /// Recreate a Ebics Nos session from a Json string
        /// </summary>
        /// <param name="sessionJson">Json string of session</param>
        /// <returns>Session interface representing the given Json string</returns>
        public ISession SessionFromJson(string sessionJson) {
            // Requesting Session, not ISession, means SessionConverter does not match; the Type
            // value is passed to the Session constructor, so a JavaSession is never returned.
            return JsonConvert.DeserializeObject<Session.Session>(sessionJson, this.Settings);
        }

        /// <summary>
        /// Singleton instance
        /// </summary>
        /// <returns>Singleton instance</returns>
        public static EntitiesFactory Instance {
            get {
                // The check and the assignment are not atomic, so concurrent first calls can
                // create more than one instance.
                if (instance == null) {
                    instance = new EntitiesFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Constructor for Singleton
        /// </summary>
        private EntitiesFactory() {
            // The settings are built once in the private constructor and are never changed
            // afterwards.
            this.Settings = new JsonSerializerSettings {
                Converters = new JsonConverter[] { new StringEnumConverter(), new SessionConverter() },
            };
        }
    }
}
