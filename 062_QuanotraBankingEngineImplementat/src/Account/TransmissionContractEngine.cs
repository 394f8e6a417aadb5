/*
 * Keeps transmission contracts in the "TransmissionContracts" collection, fed by events, and
 * alongside it two in-memory maps of login sessions and session listeners keyed by contract id.
 * Contract changes are emitted as events and applied in OnEvent, where each modified event updates
 * only the fields it names. Sessions and listeners bypass both the events and the collection, so
 * they are lost with the engine instance, and deleting a contract leaves its session and listener
 * in place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LiteDB;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Engine.Implementation.Account
{
    /// <summary>
    /// Contracts are stored in the "TransmissionContracts" collection, keyed by "Identification";
    /// login sessions and their listeners live in memory only, per contract id.
    /// </summary>
    internal class TransmissionContractEngine : Engine, ITransmissionContractEngine
    {
        /// <summary>
        /// Concurrent maps let several threads save, read and remove entries at the same time.
        /// There is one session per contract, and saving a new one replaces the old.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ILoginSession> Sessions = new ConcurrentDictionary<Guid, ILoginSession>();
        private readonly ConcurrentDictionary<Guid, ISessionListener> SessionListeners = new ConcurrentDictionary<Guid, ISessionListener>();

        public TransmissionContractEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "TransmissionContracts", "Identification")
        {
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "TransmissionContractCreated":
                    this.InsertElements((evt as ITransmissionContractCreated).Contract);
                    break;
                case "TransmissionContractUpdated":
                    // The anonymous object's property names are the stored field names; here the
                    // event's IsPasswordStored is stored as PasswordStored.
                    this.UpdateElement(new { PasswordStored = (evt as ITransmissionContractUpdated).IsPasswordStored }, (evt as ITransmissionContractUpdated).ContractId);
                    break;
                case "TransmissionContractDeleted":
                    this.DeleteElement((evt as ITransmissionContractDeleted).ContractId);
                    break;
                case "EFinanceContractModified":
                    var eFinance = evt as IEFinanceContractModified;
                    // Desactivated is a nullable bool and is passed on exactly as the event
                    // carries it.
                    this.UpdateElement(new { eFinance.Desactivated, eFinance.LoginMethod }, eFinance.ContractId);
                    break;
                case "EbicsContractModified":
                    var ebics = evt as IEbicsContractModified;
                    this.UpdateElement(new { ebics.Desactivated, ebics.UseBankSigningService }, ebics.ContractId);
                    break;
                case "ClxContractModified":
                    var clx = evt as IClxContractModified;
                    this.UpdateElement(new { clx.Desactivated }, clx.ContractId);
                    break;
            }
        }

        public void CreateContract(IUserConfig config, ITransmissionContract contract)
        {
            // Unlike DeleteContract, creating and modifying emit their events without first
            // checking whether the contract exists.
            this.EmitEvent(config, EventFactory.TransmissionContractCreated(contract));
        }

        public void ModifyContract(IUserConfig config, Guid contractId, bool passwordStored)
        {
            this.EmitEvent(config, EventFactory.TransmissionContractUpdated(contractId, passwordStored));
        }

        public void DeleteContract(IUserConfig config, Guid contractId)
        {
            if (this.ContractExists(config, contractId))
            {
                this.EmitEvent(config, EventFactory.TransmissionContractDeleted(contractId));
            }
        }

        public void ModifyEFinanceContract(IUserConfig config, Guid contractId, bool? desactivated, EFinanceLoginMethod loginMethod)
        {
            this.EmitEvent(config, EventFactory.EFinanceContractModified(contractId, desactivated, loginMethod));
        }

        public void ModifyEbicsContract(IUserConfig config, Guid contractId, bool? desactivated, bool useBankSigningService)
        {
            this.EmitEvent(config, EventFactory.EbicsContractModified(contractId, desactivated, useBankSigningService));
        }

        public void ModifyClxContract(IUserConfig config, Guid contractId, bool? desactivated)
        {
            this.EmitEvent(config, EventFactory.ClxContractModified(contractId, desactivated));
        }

        public ITransmissionContract GetContract(IUserConfig config, Guid contractId)
        {
            return InterfaceProvider.Provide<ITransmissionContractFactory>().CreateFromJson(this.GetElement(contractId));
        }

        public bool ContractExists(IUserConfig config, Guid contractId)
        {
            return this.ElementExists(contractId);
        }

        public IEnumerable<ITransmissionContract> GetAllContracts(IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<ITransmissionContractFactory>();
            return this.Collection.FindAll().ToList(json => factory.CreateFromJson(json));
        }

        public bool ContractsWithBankIdExist(IUserConfig config, Guid bankId)
        {
            // True when at least one stored contract has this BankId.
            return this.FilteredElementsExist(Query.EQ("BankId", bankId));
        }

        public void SaveSession(IUserConfig config, Guid contractId, ILoginSession session)
        {
            // The indexer adds the entry or overwrites an existing one.
            this.Sessions[contractId] = session;
        }

        /// <summary>
        /// Null when no session was saved for the contract.
        /// </summary>
        public ILoginSession RetrieveSession(IUserConfig config, Guid contractId)
        {
            return this.Sessions.TryGetValue(contractId, out var session) ? session : null;
        }

        public void DeleteSession(IUserConfig config, Guid contractId)
        {
            // TryRemove does nothing when the id is missing.
            this.Sessions.TryRemove(contractId, out _);
        }

        public void AddSessionListener(IUserConfig config, Guid contractId, ISessionListener listener)
        {
            // Only one listener is kept per contract, so adding another replaces it.
            this.SessionListeners[contractId] = listener;
        }

        public ISessionListener RetrieveSessionListener(IUserConfig config, Guid contractId)
        {
            return this.SessionListeners.TryGetValue(contractId, out var listener) ? listener : null;
        }

        public void DeleteSessionListener(IUserConfig config, Guid contractId)
        {
            this.SessionListeners.TryRemove(contractId, out _);
        }
    }
}
