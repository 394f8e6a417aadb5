/*
 * Serves as the IEbicsClient that EbicsClientFactory.Create returns, and it can be disposed
 * through the IDisposable that IEbicsClient extends.
 */
using Quanotra.Tools.EbicsNetClient.Interfaces;
using System;

namespace Quanotra.Tools.EbicsNetClient.Wrappers {
    /// <summary>
    /// Client wrapper for wrapped interface
    /// </summary>
    internal class JavaEbicsClient : IEbicsClient {
        /// <summary>
        /// The factory has already narrowed the language to "en" or "fr" and split the country out
        /// of the locale. For example, "de_DE" gives "en" and "DE", "fr-FR" gives "fr" and "FR",
        /// and a locale without exactly one separator, such as "french", falls back to "fr" and
        /// "CH". Any exception thrown here reaches the caller wrapped in an EbicsUnknownException.
        /// </summary>
        public JavaEbicsClient(string language, string country, string softwareName, bool trace) {
        }

        public IBank CreateBank(string hostId, string url, string name, bool useCertificate) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public IPartner CreatePartner(string partnerId, string hostId) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public IUser CreateUser(string userId, string partnerId, string name, string email, string country, string organization) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public ISession CreateSession(IUser user, IPartner partner, IBank bank, string password, IKeyStore keyStore, IBankKeys bankKeys) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public IBankKeys ExportBankKeys(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public IKeyStore GenerateKeyStore(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public ILetters GenerateInitializationLetters(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public void SendINIRequest(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public void SendHIARequest(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public IHPBResult SendHPBRequest(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public void RevokeSubscriber(ISession session) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public void Send(ISession session, OrderTypes orderType, OrderAttributes orderAttribute, byte[] fileContent) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public byte[] Fetch(ISession session, OrderTypes orderType, DateTime start, DateTime end, bool isTest = false) {
            throw new NotImplementedException("EbicsNetClient");
        }

        public void Dispose() {
        }
    }
}
