/*
 * Builds EBICS login sessions from the user, partner, bank and key data that the EBICS engine
 * stores under a contract's EBICS id, and stores each new session on the contract. The activation
 * check sends an HPB request on a session and persists the keys it returns. Other methods check a
 * password against a stored key store, keep the password store and the contract's password-stored
 * flag in step, find duplicate or existing EBICS users, and pick a bank's EBICS server for a
 * platform. The same bank-and-platform server lookup backs both login and the public server query.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class EbicsHelper
    {
        private static EbicsHelper instance;

        public static EbicsHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EbicsHelper();
                }
                return instance;
            }
        }

        private EbicsHelper()
        {
        }
        
        /// <summary>
        /// Bank keys are loaded only once the EBICS id is activated; before that the session is
        /// created with null bank keys. GetBankEbicsServer throws ArgumentException when the bank
        /// offers no unique EBICS server for the contract's platform, so no session is created
        /// then.
        /// </summary>
        public ILoginSession Login(ProcessingContext context, IEbicsContract contract, string password)
        {
            var ebicsEngine = context.Provider.Get<IEbicsEngine>();
            var ebicsSigner = InterfaceProvider.Provide<IEbicsSigner>();
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();

            var ebicsId = contract.EbicsId;
            var user = ebicsEngine.GetUser(context.Config, ebicsId);
            var partner = ebicsEngine.GetPartner(context.Config, ebicsId);
            var bank = ebicsEngine.GetBank(context.Config, ebicsId);
            var keyStore = ebicsEngine.GetKeyStore(context.Config, ebicsId);
            var bankKeys = ebicsEngine.IsActivated(context.Config, ebicsId) ? ebicsEngine.GetBankKeys(context.Config, ebicsId) : null;
            var ebicsServer = GetBankEbicsServer(context, contract.BankId, contract.Platform);

            // The bank signing service is passed only when the contract's UseBankSigningService
            // flag is set; otherwise null is passed.
            var session = ebicsSigner.CreateSession(context.Config,
                user,
                partner,
                bank,
                password,
                ebicsServer.EbicsVersion,
                contract.UseBankSigningService.ToValue() ? ebicsServer.BankSigningService : null,
                keyStore,
                bankKeys,
                ebicsServer.GetAllSupportedOrderTypes());

            // The session is stored on the contract before it is returned, so later calls can
            // retrieve it by contract id.
            contractEngine.SaveSession(context.Config, contract.Identification, session);
            return session;
        }
        
        /// <summary>
        /// A UserNotActivatedException is swallowed and leaves the stored keys and session
        /// unchanged; any other exception propagates.
        /// </summary>
        public void CheckContractActivation(ProcessingContext context, Guid contractId, Guid ebicsId, ILoginSession session)
        {
            var ebicsSigner = InterfaceProvider.Provide<IEbicsSigner>();
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();

            try
            {
                // The session returned by the HPB request carries the bank keys, so keys are
                // exported from it and not from the session passed in.
                var afterHpbSession = ebicsSigner.SendHPBRequest(context.Config, session).RunSync();
                var bankKeys = ebicsSigner.ExportBankKeys(context.Config, afterHpbSession);
                var keyStore = ebicsSigner.ExportKeyStore(context.Config, afterHpbSession);
                // Keys are persisted before the session is saved; if persisting throws, the
                // session from the HPB request is not stored.
                PersistBankKeys(context, ebicsId, keyStore: keyStore, bankKeys: bankKeys);
                contractEngine.SaveSession(context.Config, contractId, afterHpbSession);
            }
            catch (UserNotActivatedException)
            {
                // ignore the exception
            }
        }

        /// <summary>
        /// Returns the password that passed the key-store check, or null when the check fails. A
        /// given password takes precedence over the stored one; with neither, an empty string is
        /// checked. Example: password null and a stored password present means the stored one is
        /// checked and returned.
        /// </summary>
        public string CheckPassword(ProcessingContext context, IEbicsContract contract, string password, bool? savePassword, string ebicsVersion)
        {
            var ebicsEngine = context.Provider.Get<IEbicsEngine>();
            var ebicsSigner = InterfaceProvider.Provide<IEbicsSigner>();
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            var contractId = contract.Identification.ToString();
            
            var passwordsStore = InterfaceProvider.Provide<IPasswordsStore>();
            var loadedPassword = passwordsStore.GetIdentity(context.Config, identity: contractId).RunSync();

            var realPassword = password ?? loadedPassword ?? "";

            var saveNewPassword = savePassword ?? false;
            
            var keyStore = ebicsEngine.GetKeyStore(context.Config, contract.EbicsId);
            if (!ebicsSigner.IsPasswordCorrect(context.Config, keyStore, realPassword, ebicsVersion))
            {
                context.Logger.WriteLine(context.Config, "Api::CommandProcessor - The password is incorrect");
                // On a wrong password a stored password is removed, and the contract is marked as
                // not storing one only when the removal reports success.
                if (loadedPassword != null && passwordsStore.RemovePassword(context.Config, identity: contractId).RunSync())
                {
                    contractEngine.ModifyContract(context.Config, contract.Identification, passwordStored: false);
                }
                return null;
            }

            // A password is stored only when saving was asked for and none is stored yet, so an
            // existing stored password is never replaced here.
            if (saveNewPassword && loadedPassword == null)
            {
                if (passwordsStore.SetPassword(context.Config, identity: contractId, password: password).RunSync())
                {
                    contractEngine.ModifyContract(context.Config, contract.Identification, passwordStored: true);
                }
            }

            return realPassword;
        }

        /// <summary>
        /// Throws EbicsException with UserAlreadyExists when any EBICS contract at the same bank
        /// has a user with the same user id and partner id; the host is not compared.
        /// </summary>
        public void CheckEbicsUserDoesNotExist(ProcessingContext context, Guid bankId, string userId, string partnerId)
        {
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            var ebicsEngine = context.Provider.Get<IEbicsEngine>();
            
            var existingContracts = contractEngine.GetAllContracts(context.Config)
                                                  .Where(contract => contract is IEbicsContract && 
                                                                     contract.BankId == bankId)
                                                  .Select(contract => contract as IEbicsContract)
                                                  .ToList();
            foreach (var contract in existingContracts)
            {
                IEbicsUser user = null;
                // A contract whose user cannot be loaded is skipped and does not count as a
                // duplicate.
                try
                {
                    user = ebicsEngine.GetUser(context.Config, contract.EbicsId);
                    
                }
                catch (Exception)
                {
                    continue;
                }
                
                // The == comparison is ordinal and case-sensitive, so ids that differ only in
                // letter case are treated as different users.
                if (user.Identification == userId && user.PartnerId == partnerId)
                {
                    throw new EbicsException("Ebics user already exists", EbicsException.Errors.UserAlreadyExists);
                }
            }
        }
        
        public IEbicsServer GetBankEbicsServer(ProcessingContext context, Guid bankId, PlatformType platform)
        {
            var bank = context.Provider.Get<IBankEngine>()
                                       .GetBank(context.Config, bankId);
            
            var ebicsServer = ExtractEbicsServer(bank, platform);

            // The bank must list Ebics among its available contracts and have exactly one server
            // for the platform; either failing gives the same ArgumentException.
            if (bank.AvailableContracts == null || 
                !bank.AvailableContracts.Contains(ContractType.Ebics) || 
                ebicsServer == null)
            {
                throw new ArgumentException($"Ebics contract not available for bank with id {bankId}");
            }
                
            return ebicsServer;
        }

        /// <summary>
        /// Returns the first stored EBICS id matching the user, partner and host whose key store
        /// accepts the password; null when there is no match or the password fits none.
        /// </summary>
        public Guid? GetExistingEbicsUser(ProcessingContext context, string userId, string partnerId, string hostId, string password, string ebicsVersion)
        {
            var ebicsEngine = context.Provider.Get<IEbicsEngine>();
            var ebicsSigner = InterfaceProvider.Provide<IEbicsSigner>();

            var existingIds = ebicsEngine.GetExistingUsers(context.Config, userId, partnerId, hostId);
            foreach (var id in existingIds)
            {
                var keyStore = ebicsEngine.GetKeyStore(context.Config, id);
                if (ebicsSigner.IsPasswordCorrect(context.Config, keyStore, password, ebicsVersion))
                {
                    return id;
                }
            }

            return null;
        }
        
        public IEbicsServer ExtractEbicsServer(IBank bank, PlatformType platform)
        {
            var servers = bank.EbicsServers.Where(srv => srv.PlatformType == platform);
            // Exactly one matching server is required: zero or several matches both give null,
            // which callers such as GetBankEbicsServer treat as unavailable.
            return servers.Count() == 1 ? servers.First(): null;
        }
        
        /// <summary>
        /// Each supported service maps to exactly one order type. Because this is an iterator, the
        /// ArgumentException for an unsupported service is thrown only when the result is
        /// enumerated, not when the method is called.
        /// </summary>
        public IEnumerable<EbicsOrderType> GetOrderTypesFromService(ServiceType service)
        {
            switch (service)
            {
                case ServiceType.DownloadStatusReports:
                    yield return EbicsOrderType.Pain002_StatusReport;
                    break;
                case ServiceType.DownloadBvrs:
                    yield return EbicsOrderType.V11_Bvr;
                    break;
                case ServiceType.DownloadNotifications:
                    yield return EbicsOrderType.Camt054_Notification;
                    break;
                case ServiceType.DownloadEDocuments:
                    yield return EbicsOrderType.PDF_EDocument;
                    break;
                case ServiceType.DownloadStatements:
                    yield return EbicsOrderType.Camt053_Statement;
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The service {0} is not supported", service));
            }
        }

        /// <summary>
        /// The key store is saved before the bank keys, so if saving the bank keys throws, the new
        /// key store is already stored.
        /// </summary>
        private void PersistBankKeys(ProcessingContext context, 
            Guid ebicsId, 
            IEbicsKeyStore keyStore, 
            IEbicsBankKeys bankKeys)
        {
            var ebicsEngine = context.Provider.Get<IEbicsEngine>();
            ebicsEngine.SaveKeyStore(context.Config, ebicsId, keyStore);
            ebicsEngine.SaveBankKeys(context.Config, ebicsId, bankKeys);
        }
    }
}
