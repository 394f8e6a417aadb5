using System;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Letters;
using Quanotra.Ebics.Interfaces;
using System.Security.Cryptography;

namespace Quanotra.Ebics.Wrappers
{
    /// <summary>
    /// Gère la communication entre les consommateurs de l'api et la logique ebics.
    /// La class est instanciée par le factory
    /// </summary>
    public class EbicsClientWrapper : IEbicsClient, IDisposable
    {
        /// <summary>
        /// constructeur de la class EbicsClientWrapper
        /// </summary>
        public EbicsClientWrapper(Product product, EbicsTracing trace)
        {
            // The product and tracing mode are captured once and handed to every session this
            // wrapper builds, so all its sessions share the same product identity and tracing
            // setting.
            this.product = product;
            this.tracing = trace;
        }

        /// <summary>
        /// Builds a IBank object from a hostId and bank url
        /// </summary>
        /// <param name="hostId">the hostid of the bank</param>
        /// <param name="url">the bank url</param>
        /// <returns>an IBank object</returns>
        public IBank CreateBank(string hostId, string url, string name, bool useCertificate)
        {
            // The entity is built from the values the core client returns, not from the raw
            // arguments, so whatever the core client does to them carries into the IBank.
            BankParams bankParam = EbicsCoreClient.CreateBank(hostId, url, name, useCertificate);
            return Ebics.Entities.EntitiesFactory.Instance.CreateBank(bankParam.HostId, bankParam.Name, bankParam.Url, bankParam.UseCertificate);
        }

        /// <summary>
        /// Builds a IPartner object
        /// </summary>
        /// <param name="partnerId">the partner identification</param>
        /// <param name="hostId">the partner bank hostid</param>
        /// <returns>an IPartner object</returns>
        public IPartner CreatePartner(string partnerId, string hostId)
        {
            // Same pattern as CreateBank: the partner entity takes the core client's returned
            // values.
            PartnerParams param = EbicsCoreClient.CreatePartner(partnerId, hostId);
            return Ebics.Entities.EntitiesFactory.Instance.CreatePartner(param.PartnerId, param.HostId);
        }

        /// <summary>
        /// Builds a IUser object
        /// </summary>
        /// <param name="userId">the user identification</param>
        /// <param name="partnerId">the user's owner partner id</param>
        /// <param name="name">the user name as a ascii7 string representation</param>
        /// <returns>a IUser object</returns>
        public IUser CreateUser(string userId, string partnerId, string name, string email, string country, string organization)
        {
            // Email, country and organization reach only the core client; the entity gets back the
            // name plus param.Description as its fourth value.
            UserParams param = EbicsCoreClient.CreateUser(userId, partnerId, name, email, country, organization);
            return Ebics.Entities.EntitiesFactory.Instance.CreateUser(param.UserId, param.PartnerId, param.Name, param.Description);
        }

        /// <summary>
        /// Builds an ebics request session
        /// </summary>
        /// <param name="user">the user</param>
        /// <param name="partner">the user's owner partner</param>
        /// <param name="bank">the bank</param>
        /// <param name="password">the key store password</param>
        /// <param name="keyStore">the keymanagement store</param>
        /// <param name="bankKeys">the bank keys</param>
        /// <returns>an EbicsSession object</returns>
        public EbicsCoreSession CreateSession(IUser user, IPartner partner, IBank bank, string password, IKeyStore keyStore, IBankKeys bankKeys)
        {
            // Session parameters are rebuilt from the entity interfaces on every call, with
            // user.Dn passed as the user's fourth value.
            UserParams userParams = new UserParams(user.Identification, user.PartnerId, user.Name, user.Dn);
            BankParams bankParams = new BankParams(bank.HostId, bank.Url, bank.Name, bank.UseCertificate);
            PartnerParams partnerParams = new PartnerParams(partner.Identification, partner.HostId);
            // A null bankKeys gives a session with no bank keys, and the session constructor then
            // sets no keys or digests.
            BankKeys bkeys = bankKeys == null ? null : new BankKeys(bank.HostId, bankKeys.E002Key, bankKeys.X002Key);
            // A null key store reaches the session as null, and the session then loads no
            // certificates.
            byte[] kstore = keyStore != null ? keyStore.Store : null;

            return new EbicsCoreSession(product, userParams, partnerParams, bankParams, password, kstore, bkeys, this.tracing);
        }

        /// <summary>
        /// Exports the bank public keys
        /// </summary>
        /// <param name="session">the ebics request session</param>
        /// <returns>a IBankKeys object</returns>
        public IBankKeys ExportBankKeys(EbicsCoreSession session)
        {
            // The keys are read from the session. The digests below use the same KeyUtil calls and
            // flag as SendHPBRequest and the session constructor, so digests made in any of these
            // places compare equal for the same key data.
            BankKeys keys = EbicsCoreClient.ExportBankKeys(session);

            RSAParameters x002Exponent = Ebics.Core.Certificates.KeyUtil.GetPublicKeyFromData(keys.E002Key);
            RSAParameters e002Exponent = Ebics.Core.Certificates.KeyUtil.GetPublicKeyFromData(keys.X002Key);

            byte[] x002Digest = Ebics.Core.Certificates.KeyUtil.GetKeyDigest(x002Exponent, true);
            byte[] e002Digest = Ebics.Core.Certificates.KeyUtil.GetKeyDigest(e002Exponent, true);

            // The order is E002 key, X002 key, then the two digests in the order computed above.
            return Ebics.Certificates.CertificatesFactory.Instance.CreateBankKeys(keys.E002Key, keys.X002Key, x002Digest, e002Digest);
        }

        /// <summary>
        /// Generates user key certificates
        /// </summary>
        /// <param name="session">the ebics request session</param>
        /// <returns>the key store</returns>
        public IKeyStore GenerateKeyStore(EbicsCoreSession session)
        {
            // The store blob from the core client is wrapped as is.
            byte[] store = EbicsCoreClient.GenerateKeyStore(session);
            return Ebics.Certificates.CertificatesFactory.Instance.CreateKeyStore(store);
        }

        /// <summary>
        /// Generates the initialisation letters
        /// </summary>
        /// <param name="session">the ebics request session</param>
        /// <param name="type">the initialisation letter type</param>
        /// <returns>the letters</returns>
        public ILetters GenerateInitializationLetters(EbicsCoreSession session, LetterType type)
        {
            // The three letters (A005, E002, X002) are passed in that order to the factory.
            var letters = EbicsCoreClient.CreateLetters(session, type);
            return Ebics.Certificates.CertificatesFactory.Instance.CreateLetters(letters.A005Letter, letters.E002Letter, letters.X002Letter);
        }

        /// <summary>
        /// Validates key entry
        /// </summary>
        /// <param name="keyStore">the key store</param>
        /// <param name="password">the key store password</param>
        /// <returns></returns>
        public bool IsPasswordCorrect(byte[] keyStore, string password)
        {
            return EbicsCoreClient.ValidatePassword(keyStore, password);
        }

        /// <summary>
        /// Send the initialisation file
        /// </summary>
        /// <param name="session">the ebics request session</param>
        public void SendINIRequest(EbicsCoreSession session)
        {
            EbicsCoreClient.SendINIRequest(session);
        }

        /// <summary>
        /// Send the user signature initialisation file
        /// </summary>
        /// <param name="session">the ebics request session</param>
        public void SendHIARequest(EbicsCoreSession session)
        {
            EbicsCoreClient.SendHIARequest(session);
        }

        /// <summary>
        /// Send the HPB order
        /// </summary>
        /// <param name="session">the ebics request session</param>
        public IHPBResult SendHPBRequest(EbicsCoreSession session)
        {
            // HPB yields both the bank keys and a key store. The store is returned with the keys
            // so the caller can keep both.
            HPBResult tresult = EbicsCoreClient.SendHPBRequest(session);
            RSAParameters x002Exponent = Ebics.Core.Certificates.KeyUtil.GetPublicKeyFromData(tresult.BankKeys.E002Key);
            RSAParameters e002Exponent = Ebics.Core.Certificates.KeyUtil.GetPublicKeyFromData(tresult.BankKeys.X002Key);

            byte[] x002Digest = Ebics.Core.Certificates.KeyUtil.GetKeyDigest(x002Exponent, true);
            byte[] e002Digest = Ebics.Core.Certificates.KeyUtil.GetKeyDigest(e002Exponent, true);

            // The returned key store blob is wrapped as is, next to the bank keys built below.
            IKeyStore store = Ebics.Certificates.CertificatesFactory.Instance.CreateKeyStore(tresult.KeyStore);
            return new Entities.HPBResult(Ebics.Certificates.CertificatesFactory.Instance.CreateBankKeys(tresult.BankKeys.E002Key, tresult.BankKeys.X002Key, x002Digest, e002Digest), store);
        }

        /// <summary>
        /// Revoke a subscriber
        /// </summary>
        /// <param name="session">the ebics request session</param>
        public void RevokeSubscriber(EbicsCoreSession session)
        {
            EbicsCoreClient.RevokeSubscriber(session);
        }

        /// <summary>
        /// Prepares and sends a ebics request to create a file upload task on the bank side
        /// </summary>
        /// <param name="session">the ebics request session</param>
        /// <param name="orderType">the ebics order type (CCT, XCT, JDG...)</param>
        /// <param name="orderAttribute">the transaction order type (DZHNN, OZHNN...)</param>
        /// <param name="fileContent">the file content</param>
        public void Send(EbicsCoreSession session, OrderType orderType, OrderAttribute orderAttribute, byte[] fileContent)
        {
            // The core client takes fileContent before orderAttribute, the reverse of this
            // method's parameter order.
            EbicsCoreClient.SendFile(session, orderType, fileContent, orderAttribute);
        }

        /// <summary>
        /// Fetch a remote file a uncompress it
        /// </summary>
        /// <param name="session">the session used</param>
        /// <param name="orderType">the order type</param>
        /// <param name="start">The start date</param>
        /// <param name="end">The end date</param>
        /// <param name="isTest">Is test</param>
        /// <returns>decompressed buffer</returns>
        public byte[] Fetch(EbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false)
        {
            return EbicsCoreClient.FetchFile(session, orderType, start, end, isTest);
        }

        /// <summary>
        /// Fetch a remote file a uncompress it and returns the result + the ct transaction id
        /// </summary>
        /// <param name="session">the session used</param>
        /// <param name="orderType">the order type</param>
        /// <param name="start">The start date</param>
        /// <param name="end">The end date</param>
        /// <param name="isTest">Is test</param>
        /// <returns>a tuple containing (decompressed buffer, ct id)</returns>
        public Tuple<byte[], byte[]> FetchSafe(EbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false)
        {
            // The second item of the tuple is the transaction id that Ack expects for the same
            // order type.
            return EbicsCoreClient.FetchFileSafe(session, orderType, start, end, isTest);
        }

        /// <summary>
        /// Confirm remote file operation using a transaction ID
        /// </summary>
        /// <param name="session">the session used</param>
        /// <param name="orderType">the order type</param>
        /// <param name="transactionId">the transaction ID</param>
        public void Ack(EbicsCoreSession session, OrderType orderType, byte[] transactionId)
        {
            // transactionId is the id returned by FetchSafe.
            EbicsCoreClient.AckFile(session, orderType, transactionId);
        }

        /// <summary>
        /// The wrapper holds only a product value and a tracing flag, so there is nothing to
        /// release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// This builds the same three parameter objects that CreateSession builds inline.
        /// </summary>
        private static Tuple<UserParams, PartnerParams, BankParams> CreateParamsEntities(IUser user, IPartner partner, IBank bank)
        {
            UserParams userParams = new UserParams(user.Identification, user.PartnerId, user.Name, user.Dn);
            BankParams bankParams = new BankParams(bank.HostId, bank.Url, bank.Name, bank.UseCertificate);
            PartnerParams partnerParams = new PartnerParams(partner.Identification, partner.HostId);

            return Tuple.Create(userParams, partnerParams, bankParams);
        }

        private readonly Product product;
        private readonly EbicsTracing tracing;
    }
}
