/*
 * Declares storage of transmission contracts keyed by Guid, along with login sessions and session
 * listeners held per contract. Generic changes go through ModifyContract, while eFinance, EBICS
 * and CLX contracts each have their own Modify method. Sessions and listeners are saved, retrieved
 * and deleted separately, each by contract id.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Account
{
    public interface ITransmissionContractEngine
    {
        void CreateContract(IUserConfig config, ITransmissionContract contract);
        void ModifyContract(
            IUserConfig config, 
            Guid contractId, 
            bool passwordStored);
        void DeleteContract(IUserConfig config, Guid contractId);
        /// <summary>
        /// The desactivated flag is nullable, so callers may pass no value; ModifyEbicsContract and
        /// ModifyClxContract use the same pattern.
        /// </summary>
        void ModifyEFinanceContract(
            IUserConfig config, 
            Guid contractId, 
            bool? desactivated, 
            EFinanceLoginMethod loginMethod);
        void ModifyEbicsContract(
            IUserConfig config, 
            Guid contractId, 
            bool? desactivated, 
            bool useBankSigningService);
        void ModifyClxContract(
            IUserConfig config, 
            Guid contractId, 
            bool? desactivated);

        ITransmissionContract GetContract(IUserConfig config, Guid contractId);
        bool ContractExists(IUserConfig config, Guid contractId);
        IEnumerable<ITransmissionContract> GetAllContracts(IUserConfig config);
        bool ContractsWithBankIdExist(IUserConfig config, Guid bankId);

        /// <summary>
        /// Save, Retrieve and Delete form one lifecycle for the ILoginSession held against a
        /// contract; listeners follow a parallel set of three calls.
        /// </summary>
        void SaveSession(IUserConfig config, Guid contractId, ILoginSession session);
        ILoginSession RetrieveSession(IUserConfig config, Guid contractId);
        void DeleteSession(IUserConfig config, Guid contractId);
        void AddSessionListener(IUserConfig config, Guid contractId, ISessionListener listener);
        ISessionListener RetrieveSessionListener(IUserConfig config, Guid contractId);
        void DeleteSessionListener(IUserConfig config, Guid contractId);
    }
}
