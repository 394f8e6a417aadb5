/*
 * Builds bank, partner and user objects from config and identifiers, each tagged with an
 * ebicsVersion string. CreateSession combines those three objects with a password, a signing
 * service, a key store, bank keys and a map from EbicsOrderType to string. Most other calls act on
 * that session: generating keys and letters, exporting bank keys and the key store, sending
 * requests, and revoking. IsPasswordCorrect is the exception, working on a key store instead of a
 * session.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Transmission.Login;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Ebics
{
    public interface IEbicsSigner
    {
        IEbicsBank CreateBank(
            IUserConfig config,
            string hostId,
            string url,
            string name,
            bool useCertificate,
            string ebicsVersion);

        IEbicsPartner CreatePartner(
            IUserConfig config,
            string partnerId,
            string hostId,
            string ebicsVersion);

        IEbicsUser CreateUser(
            IUserConfig config,
            string userId,
            string partnerId,
            string name,
            string email,
            string country,
            string organization,
            string ebicsVersion);

        ILoginSession CreateSession(
            IUserConfig config,
            IEbicsUser user,
            IEbicsPartner partner,
            IEbicsBank bank,
            string password,
            string ebicsVersion,
            IEbicsBankSigningService bankSigningService,
            IEbicsKeyStore keyStore,
            IEbicsBankKeys bankKeys,
            Dictionary<EbicsOrderType, string> supportedOrderTypes);

        /// <summary>
        /// Returns an ILoginSession, as SendHPBRequest does; the other session-taking calls give
        /// back no new session.
        /// </summary>
        ILoginSession GenerateKeyStore(IUserConfig config, ILoginSession session);
        IEbicsLetters GenerateInitializationLetters(IUserConfig config, ILoginSession session);

        IEbicsBankKeys ExportBankKeys(
            IUserConfig config,
            ILoginSession session);

        IEbicsKeyStore ExportKeyStore(
            IUserConfig config,
            ILoginSession session);

        /// <summary>
        /// Needs no session, so a password can be checked against a stored key store before
        /// CreateSession is called.
        /// </summary>
        bool IsPasswordCorrect(
            IUserConfig config,
            IEbicsKeyStore keyStore,
            string password,
            string ebicsVersion);

        Task SendINIRequest(
            IUserConfig config,
            ILoginSession session);

        Task SendHIARequest(
            IUserConfig config,
            ILoginSession session);

        /// <summary>
        /// The only send method that yields an ILoginSession; the other send calls and
        /// RevokeSubscriber return a plain Task.
        /// </summary>
        Task<ILoginSession> SendHPBRequest(
            IUserConfig config,
            ILoginSession session);

        Task RevokeSubscriber(
            IUserConfig config,
            ILoginSession session);
    }
}
