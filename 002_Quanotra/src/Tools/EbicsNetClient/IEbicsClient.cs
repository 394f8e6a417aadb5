using Quanotra.Tools.EbicsNetClient.Interfaces;
using System;

namespace Quanotra.Tools.EbicsNetClient {
    /// <summary>
    /// EBICS base functions
    /// </summary>
    public interface IEbicsClient : IDisposable {
        /// <summary>
        /// Create an EBICS bank connection setting.
        /// </summary>
        /// <param name="hostId">Host id provided by the administrator</param>
        /// <param name="url">Host URL provided by the administrator</param>
        /// <param name="name">Indivdual name of host</param>
        /// <param name="useCertificate">Indicates if the host support EBICS certificates</param>
        /// <returns>The EBICS bank connection setting object</returns>
        IBank CreateBank(string hostId, string url, string name, bool useCertificate);

        /// <summary>
        /// Create an EBICS partner setting.
        /// </summary>
        /// <param name="partnerId">Partner id</param>
        /// <param name="hostId">Host id of the service provider</param>
        /// <returns>The EBICS partner settings</returns>
        IPartner CreatePartner(string partnerId, string hostId);

        /// <summary>
        /// Create a EBICS user setting.
        /// </summary>
        /// <param name="userId">The user id from the customer</param>
        /// <param name="partnerId">The partner id of the user's client</param>
        /// <param name="name">Indivdual name of user</param>
        /// <param name="email">The email of user</param>
        /// <param name="country">The information about the user's country</param>
        /// <param name="organization">The individual organization name</param>
        /// <returns>The EBICS user settings</returns>
        IUser CreateUser(
            string userId,
            string partnerId,
            string name,
            string email,
            string country,
            string organization
        );

        /// <summary>
        /// It forms a new session with pre-made setting according to the scenario.
        /// </summary>
        /// <param name="user">The user settings created before</param>
        /// <param name="partner">The partner settings created before</param>
        /// <param name="bank">The bank settings created before</param>
        /// <param name="password">The password of client's key store</param>
        /// <param name="keyStore">You must set some valid keystore or a null value</param>
        /// <param name="bankKeys">You must set some valid bankKeys or a null value</param>
        /// <returns>The EBICS session</returns>
        ISession CreateSession(IUser user, IPartner partner, IBank bank, String password, IKeyStore keyStore, IBankKeys bankKeys);

        /// <summary>
        /// Generate a key store file for the new user.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        /// <returns>The ikeyStore object</returns>
        IKeyStore GenerateKeyStore(ISession session);

        /// <summary>
        /// Export banks keys to be sent to the client.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        /// <returns>A IBankKeys instance of the bank keys</returns>
        IBankKeys ExportBankKeys(ISession session);

        /// <summary>
        ///  Generate letters by using the session.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        /// <returns>The ILetters object</returns>
        ILetters GenerateInitializationLetters(ISession session);

        /// <summary>
        /// Send INI request to the bank.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        void SendINIRequest(ISession session);

        /// <summary>
        /// Send HIA request to the bank.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        void SendHIARequest(ISession session);

        /// <summary>
        /// Send HPB request to the bank.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        /// <returns>A IHPBResult containing bank keys and keystore for this session</returns>
        IHPBResult SendHPBRequest(ISession session);

        /// <summary>
        /// Revoke a subscriber in the bank.
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        void RevokeSubscriber(ISession session);

        /// <summary>
        /// Send data to bank's host
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        /// <param name="orderType">The order type of the message</param>
        /// <param name="fileContent">The file content in sending</param>
        /// <param name="orderAttribute">Order attribute of the message</param>
        void Send(ISession session, OrderTypes orderType, OrderAttributes orderAttribute, byte[] fileContent);

        /// <summary>
        /// Fetch data from the bank's host
        /// </summary>
        /// <param name="session">The session incorporates all required setting parameters created before</param>
        /// <param name="orderType">The order type of the message</param>
        /// <param name="start">File start date</param>
        /// <param name="end">File end date</param>
        /// <param name="isTest">Define it if this is a test file</param>
        /// <returns>Byte array for file received from EBICS server</returns>
        byte[] Fetch(ISession session, OrderTypes orderType, DateTime start, DateTime end, bool isTest = false);
    }
}
