/*
 * Adapts the static EbicsCoreClient calls to the entity and certificate interfaces. The Create
 * methods pass their arguments through EbicsCoreClient to get parameter objects, then build
 * entities from those with EntitiesFactory. CreateSession turns entities back into parameter
 * objects and builds an EbicsCoreSession with the stored product and tracing. Protocol calls (INI,
 * HIA, HPB, send, fetch, ack, revoke) cast the session with "as" and forward it, so they expect a
 * session made by CreateSession; any other IEbicsCoreSession implementation becomes null. Key and
 * letter results are wrapped through CertificatesFactory.
 */
using System;
using Quanotra.Ebics.Certificates;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Certificates;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Letters;
using Quanotra.Ebics.Entities;
using Quanotra.Ebics.Interfaces;
using Quanotra.Ebics.V24.Core;
using Quanotra.Ebics.V24.Core.Client;
using EbicsCoreClient = Quanotra.Ebics.V24.Core.Client.EbicsCoreClient;
using EbicsCoreSession = Quanotra.Ebics.V24.Core.EbicsCoreSession;

namespace Quanotra.Ebics.V24.Wrappers
{
    public class EbicsClientWrapper : Quanotra.Ebics.V24.Interfaces.IEbicsClient, IDisposable
    {
        /// <summary>
        /// Captured once and handed to every session that CreateSession builds.
        /// </summary>
        private readonly Product product;
        private readonly EbicsTracing tracing;

        public EbicsClientWrapper(Product product, EbicsTracing trace)
        {
            this.product = product;
            this.tracing = trace;
        }

        public IBank CreateBank(string hostId, string url, string name, bool useCertificate)
        {
            // The entity is built from what EbicsCoreClient.CreateBank returns, not from the raw
            // arguments.
            var bankParams = EbicsCoreClient.CreateBank(hostId, url, name, useCertificate);
            return EntitiesFactory.Instance.CreateBank(bankParams.HostId, bankParams.Name, bankParams.Url, bankParams.UseCertificate);
        }

        public IPartner CreatePartner(string partnerId, string hostId)
        {
            var partnerParams = EbicsCoreClient.CreatePartner(partnerId, hostId);
            return EntitiesFactory.Instance.CreatePartner(partnerParams.PartnerId, partnerParams.HostId);
        }

        public IUser CreateUser(string userId, string partnerId, string name, string email, string country, string organization)
        {
            var userParams = EbicsCoreClient.CreateUser(userId, partnerId, name, email, country, organization);
            // The factory receives userParams.Description as its fourth value; email, country and
            // organization are not passed to the factory themselves.
            return EntitiesFactory.Instance.CreateUser(userParams.UserId, userParams.PartnerId, userParams.Name, userParams.Description);
        }

        public IEbicsCoreSession CreateSession(IUser user, IPartner partner, IBank bank, string password, IKeyStore keyStore, IBankKeys bankKeys)
        {
            // The user's Dn is passed as the fourth UserParams value.
            var userParams = new UserParams(user.Identification, user.PartnerId, user.Name, user.Dn);
            var bankParams = new BankParams(bank.HostId, bank.Url, bank.Name, bank.UseCertificate);
            var partnerParams = new PartnerParams(partner.Identification, partner.HostId);
            // The host id comes from the bank entity rather than from the key object; a null
            // bankKeys leaves the tuple null, so the session loads no bank keys.
            var bankKeysTuple = bankKeys==null ? null : new BankKeys(bank.HostId, bankKeys.E002Key, bankKeys.X002Key);
            // A null key store gives a null blob, so the session constructor skips certificate
            // loading.
            var keyStoreBlob = keyStore != null ? keyStore.Store : null;
            return new EbicsCoreSession(this.product, userParams, partnerParams, bankParams, password, keyStoreBlob, bankKeysTuple, this.tracing);
        }

        public IBankKeys ExportBankKeys(IEbicsCoreSession session)
        {
            // Unlike the other calls, the session is passed on without casting.
            var bankKeys = EbicsCoreClient.ExportBankKeys(session);
            var pkE002 = KeyUtil.GetPublicKeyFromData(bankKeys.E002Key);
            var pkX002 = KeyUtil.GetPublicKeyFromData(bankKeys.X002Key);
            // The digests are computed from the exported keys themselves, the same way the session
            // constructor derives them.
            var digestE002 = KeyUtil.GetKeyDigest(pkE002, true);
            var digestX002 = KeyUtil.GetKeyDigest(pkX002, true);
            return CertificatesFactory.Instance.CreateBankKeys(bankKeys.E002Key, bankKeys.X002Key, digestE002, digestX002);
        }

        public IKeyStore GenerateKeyStore(IEbicsCoreSession session)
        {
            // A session that is not an EbicsCoreSession reaches the core client as null.
            var keyStoreBlob = EbicsCoreClient.GenerateKeyStore(session as EbicsCoreSession);
            return CertificatesFactory.Instance.CreateKeyStore(keyStoreBlob);
        }

        public ILetters GenerateInitializationLetters(IEbicsCoreSession session, LetterType type)
        {
            var lettersTuple = EbicsCoreClient.CreateLetters(session, type);
            return CertificatesFactory.Instance.CreateLetters(lettersTuple.A005Letter, lettersTuple.E002Letter, lettersTuple.X002Letter);
        }

        /// <summary>
        /// Works on the raw key-store bytes and needs no session.
        /// </summary>
        public bool IsPasswordCorrect(byte[] keyStore, string password)
        {
            return EbicsCoreClient.ValidatePassword(keyStore, password);
        }


        public void SendINIRequest(IEbicsCoreSession session)
        {
            EbicsCoreClient.SendINIRequest(session as EbicsCoreSession);
        }

        public void SendHIARequest(IEbicsCoreSession session)
        {
            EbicsCoreClient.SendHIARequest(session as EbicsCoreSession);
        }

        public IHPBResult SendHPBRequest(IEbicsCoreSession session)
        {
            // The HPB result supplies both the bank's public keys and a key store; both are
            // wrapped for the caller below.
            var hpbResult = EbicsCoreClient.SendHPBRequest(session as EbicsCoreSession);
            var pkE002 = KeyUtil.GetPublicKeyFromData(hpbResult.BankKeys.E002Key);
            var pkX002 = KeyUtil.GetPublicKeyFromData(hpbResult.BankKeys.X002Key);
            var digestE002 = KeyUtil.GetKeyDigest(pkE002, true);
            var digestX002 = KeyUtil.GetKeyDigest(pkX002, true);

            // The returned key store is wrapped as its own IKeyStore, so callers can persist it
            // apart from the session.
            var keyStore = CertificatesFactory.Instance.CreateKeyStore(hpbResult.KeyStore);
            return new Quanotra.Ebics.Entities.HPBResult(CertificatesFactory.Instance.CreateBankKeys(hpbResult.BankKeys.E002Key, hpbResult.BankKeys.X002Key, digestE002, digestX002), keyStore);
        }

        public void RevokeSubscriber(IEbicsCoreSession session)
        {
            EbicsCoreClient.RevokeSubscriber(session as EbicsCoreSession);
        }

        public void Send(IEbicsCoreSession session, OrderType orderType, OrderAttribute orderAttribute, byte[] fileContent)
        {
            EbicsCoreClient.SendFile(session as EbicsCoreSession, orderType, fileContent, orderAttribute);
        }

        public byte[] Fetch(IEbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false)
        {
            return EbicsCoreClient.FetchFile(session as EbicsCoreSession, orderType, start, end, isTest);
        }

        public System.Tuple<byte[],byte[]> FetchSafe(IEbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false)
        {
            // Returns the pair of byte arrays exactly as FetchFileSafe produces them.
            return EbicsCoreClient.FetchFileSafe(session as EbicsCoreSession, orderType, start, end, isTest);
        }

        public void Ack(IEbicsCoreSession session, OrderType orderType, byte[] transactionId)
        {
            // transactionId identifies the download transaction being acknowledged.
            EbicsCoreClient.AckFile(session as EbicsCoreSession, orderType, transactionId);
        }

        /// <summary>
        /// The wrapper holds only a product and a tracing value, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Builds the same three parameter objects as CreateSession; note that the tuple order is
        /// user, partner, bank.
        /// </summary>
        private static Tuple<UserParams, PartnerParams, BankParams> CreateParamsEntities(IUser user, IPartner partner, IBank bank)
        {
            var userParams = new UserParams(user.Identification, user.PartnerId, user.Name, user.Dn);
            var bankParams = new BankParams(bank.HostId, bank.Url, bank.Name, bank.UseCertificate);
            var partnerParams = new PartnerParams(partner.Identification, partner.HostId);
            return Tuple.Create(userParams, partnerParams, bankParams);
        }
    }
}
