/*
 * Holds what one EBICS exchange needs: a configuration built from the product and tracing level,
 * the user, partner and bank, and a map of string parameters. Both public constructors chain to
 * the private one, which creates the parameter map and configuration before the parties are
 * assigned. The constructor that takes parameter objects also builds the parties itself, and can
 * load the user's key store and the bank's public keys and digests. Callers store values with
 * AddSessionParam, and request elements later read them by key with GetSessionParam.
 */
using System.Collections.Generic;
using Quanotra.Ebics.Certificates;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Certificates;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.V24.Core.Defaults;
using Quanotra.Ebics.V24.Core.Xml;

namespace Quanotra.Ebics.V24.Core
{
    /// <summary>
    /// Ebics Session Management
    /// </summary>
    public sealed class EbicsCoreSession : IEbicsCoreSession
    {
        /// <summary>
        /// Takes the given user, partner and bank as they are; no certificates or bank keys are
        /// loaded by this overload.
        /// </summary>
        public EbicsCoreSession(Product product, EbicsUser user, IEbicsPartner partner, IEbicsBank bank, EbicsTracing tracing = EbicsTracing.Off)
            : this(new DefaultEbicsConfiguration(product, tracing))
        {
            this.User = user;
            this.Partner = partner;
            this.Bank = bank;
        }

        /// <summary>
        /// Either keyStoreBlob or bankKeys may be null, and its loading step is then skipped, so
        /// the session starts without user certificates or without bank keys.
        /// </summary>
        public EbicsCoreSession(Product product, UserParams userParams, PartnerParams partnerParams, BankParams bankParams, string password, byte[] keyStoreBlob, BankKeys bankKeys, EbicsTracing tracing = EbicsTracing.Off)
            : this(new DefaultEbicsConfiguration(product, tracing))
        {
            this.User = new EbicsUser(userParams, password);
            this.Partner = new EbicsPartner(partnerParams);
            this.Bank = new EbicsBank(bankParams);
            if (keyStoreBlob != null)
            {
                this.User.LoadCertificates(keyStoreBlob);
            }
            if (bankKeys != null)
            {
                // The raw E002 and X002 key data are decoded into public keys before they are
                // stored on the bank.
                var bankKeyE002 = KeyUtil.GetPublicKeyFromData(bankKeys.E002Key);
                var bankKeyX002 = KeyUtil.GetPublicKeyFromData(bankKeys.X002Key);
                this.Bank.SetBankKeys(bankKeyE002, bankKeyX002);
                // The digests are derived from the same decoded keys, so they match the keys set
                // just above; request elements later read them back through Bank.E002Digest and
                // X002Digest.
                this.Bank.SetDigests(KeyUtil.GetKeyDigest(bankKeyE002, true), KeyUtil.GetKeyDigest(bankKeyX002, true));
            }
        }

        /// <summary>
        /// Runs before either public constructor body, so the parameter map and Configuration exist
        /// before User, Partner and Bank are assigned.
        /// </summary>
        private EbicsCoreSession(IConfiguration configuration)
        {
            this.parameters = new Dictionary<string, string>();
            this.Configuration = configuration;
        }

        public void AddSessionParam(string key, string value)
        {
            // The indexer overwrites an existing key, so the last value stored wins; a null key
            // throws ArgumentNullException.
            this.parameters[key] = value;
        }

        public string GetSessionParam(string key)
        {
            // Guards the lookup, because Dictionary.TryGetValue throws on a null key; a null key
            // therefore reads as "not set", just like an absent key.
            if (key == null)
            {
                return null;
            }
            string result;
            if (this.parameters.TryGetValue(key, out result))
            {
                return result;
            }
            return null;
        }

        public IConfiguration Configuration { get; }
        public Product Product => this.Configuration.Product;
        public EbicsUser User { get; }
        public IEbicsBank Bank { get; }
        public IEbicsPartner Partner { get; }
        /// <summary>
        /// Through the null-conditional operator this is null when no bank is set, rather than
        /// throwing.
        /// </summary>
        public string BankID => this.Bank?.HostId;

        private readonly Dictionary<string, string> parameters;
    }
}
