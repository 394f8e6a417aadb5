using System.Collections.Generic;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Interfaces;
using Newtonsoft.Json;

namespace Quanotra.Ebics.Core
{
    /// <summary>
    /// Gere la creation et initialisation des parametres de la session
    /// </summary>
    public sealed class EbicsCoreSession : IEbicsCoreSession
    {
        /// <summary>
        /// The keys are case-sensitive strings. Writing a key again replaces its earlier value.
        /// </summary>
        private readonly Dictionary<string, string> parameters;

        /// <summary>
        /// Constructeur privee
        /// </summary>
        private EbicsCoreSession(IConfiguration configuration)
        {
            // Both public constructors pass through here, so the parameter map always exists
            // before any Add or Get.
            this.parameters = new Dictionary<string, string>();
            this.Configuration = configuration;
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public EbicsCoreSession(Product product, EbicsUser user, IEbicsPartner partner, IEbicsBank bank, EbicsTracing tracing = EbicsTracing.On)
            : this(new Defaults.DefaultEbicsConfiguration(product, tracing))
        {
            this.User = user;
            this.Partner = partner;
            this.Bank = bank;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userParams">the user parameters</param>
        /// <param name="partnerParams">the ebics partner parameters</param>
        /// <param name="bankParams">the ebics bank parameters</param>
        public EbicsCoreSession(Product product, UserParams userParams, PartnerParams partnerParams, BankParams bankParams, string password, byte[] keyStoreBlob, BankKeys bankKeys, EbicsTracing tracing = EbicsTracing.On)
            : this (new Defaults.DefaultEbicsConfiguration(product, tracing))
        {
            // The password is kept with the user so that LoadCertificates below can open the key
            // store.
            this.User = new EbicsUser(userParams, password);
            this.Partner = new EbicsPartner(partnerParams);
            this.Bank = new EbicsBank(bankParams);

            // Certificates are loaded only when a blob is given. Without one the user has no keys
            // until a store is generated or loaded.
            if (keyStoreBlob != null)
            {
                User.LoadCertificates(keyStoreBlob);
            }

            // The bank keys and digests are set only when keys are supplied; before HPB the bank
            // carries neither.
            if (bankKeys != null)
            {
                var x002Exponent = Ebics.Core.Certificates.KeyUtil.GetPublicKeyFromData(bankKeys.E002Key);
                var e002Exponent = Ebics.Core.Certificates.KeyUtil.GetPublicKeyFromData(bankKeys.X002Key);

                // The keys are set before the digests, and both digests come from the same parsed
                // keys.
                Bank.SetBankKeys(x002Exponent, e002Exponent);
                Bank.SetDigests(Ebics.Core.Certificates.KeyUtil.GetKeyDigest(x002Exponent, true), Ebics.Core.Certificates.KeyUtil.GetKeyDigest(e002Exponent, true));
            }
        }

        /// <summary>
        /// Adds any parameter needed somewhere in the code
        /// </summary>
        /// <param name="key">the param name</param>
        /// <param name="value">the param value</param>
        public void AddSessionParam(string key, string value)
        {
            // The indexer is used, so a duplicate key overwrites the old value. A null key throws
            // ArgumentNullException.
            this.parameters[key] = value;
        }

        /// <summary>
        /// Gets a parameter value
        /// </summary>
        /// <param name="key">the param name</param>
        /// <returns>a string value</returns>
        public string GetSessionParam(string key)
        {
            // A null key returns null here instead of letting the dictionary throw.
            if (key == null)
            {
                return null;
            }

            string value;
            if (this.parameters.TryGetValue(key, out value))
            {
                return value;
            }

            // A missing key also returns null, so an unset parameter and an absent one look the
            // same to callers.
            return null;
        }

        public IConfiguration Configuration { get; }

        public Product Product => this.Configuration.Product;

        public EbicsUser User { get; }

        public IEbicsBank Bank { get; }

        public IEbicsPartner Partner { get; }

        /// <summary>
        /// This is null when Bank is null.
        /// </summary>
        public string BankID => this.Bank?.HostId;
    }
}
