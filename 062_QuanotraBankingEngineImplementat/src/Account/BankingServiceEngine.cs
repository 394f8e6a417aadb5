/*
 * Records which contract serves a service type for a bank account, storing one document per
 * combination of account, contract and service type. SetService emits a created event only when
 * that combination is absent, and DeleteService emits a deleted event only when it is present;
 * OnEvent then applies the change to the collection. Service types are stored and queried by their
 * ToString name, so every query converts them the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Storage.Database;

namespace Quanotra.Banking.Engine.Implementation.Account
{
    /// <summary>
    /// Links of a bank account to the contract serving one service type, stored in the
    /// "BankingServices" collection.
    /// </summary>
    internal class BankingServiceEngine : Engine, IBankingServiceEngine
    {
        public BankingServiceEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "BankingServices", "Identification")
        {
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "BankingServiceCreated":
                    var created = evt as IBankingServiceCreated;
                    // Each creation gets a new random Identification, because the event carries
                    // none; callers find a document by the account, contract and service
                    // combination instead.
                    this.InsertElements(InterfaceProvider.Provide<IBankingServiceFactory>().Create(Guid.NewGuid(), created.BankAccountId, created.Service, created.ContractId));
                    break;
                case "BankingServiceDeleted":
                    var deleted = evt as IBankingServiceDeleted;
                    // DeleteMany removes every document that matches the combination, duplicates
                    // included.
                    this.Collection.DeleteMany(ServiceQuery(deleted.BankAccountId, deleted.ContractId, deleted.Service));
                    break;
            }
        }

        public void SetService(IUserConfig config, Guid bankAccountId, Guid contractId, ServiceType serviceType)
        {
            // The existence check stops this method from creating duplicates.
            if (!this.ServiceExists(config, bankAccountId, contractId, serviceType))
            {
                this.EmitEvent(config, EventFactory.BankingServiceCreated(bankAccountId, contractId, serviceType));
            }
        }

        public void DeleteService(IUserConfig config, Guid bankAccountId, Guid contractId, ServiceType serviceType)
        {
            if (this.ServiceExists(config, bankAccountId, contractId, serviceType))
            {
                this.EmitEvent(config, EventFactory.BankingServiceDeleted(bankAccountId, contractId, serviceType));
            }
        }

        public IEnumerable<IBankingService> GetAllServices(IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IBankingServiceFactory>();
            return this.Collection.FindAll().ToList(json => factory.CreateFromJson(json));
        }

        public bool ServiceExists(IUserConfig config, Guid bankAccountId, Guid contractId, ServiceType serviceType)
        {
            return this.FilteredElementsExist(ServiceQuery(bankAccountId, contractId, serviceType));
        }

        public Guid? GetContract(IUserConfig config, Guid accountId, ServiceType serviceType)
        {
            // When several contracts serve the same account and service type, the first one found
            // is returned; the result is null when there are none.
            return this.FindServices(Query.And(Query.EQ("BankAccountId", accountId), Query.EQ("Service", serviceType.ToString())))
                .FirstOrDefault()?.ContractId;
        }

        public IEnumerable<IBankingService> GetServicesFromBankAccount(IUserConfig config, Guid accountId)
        {
            return this.FindServices(Query.EQ("BankAccountId", accountId));
        }

        public IEnumerable<IBankingService> GetServicesFromContract(IUserConfig config, Guid contractId)
        {
            return this.FindServices(Query.EQ("ContractId", contractId));
        }

        /// <summary>
        /// The three lookups share this method, which converts each matching document through the
        /// factory.
        /// </summary>
        private IEnumerable<IBankingService> FindServices(BsonExpression query)
        {
            var factory = InterfaceProvider.Provide<IBankingServiceFactory>();
            return this.Collection.Find(query).ToList(json => factory.CreateFromJson(json));
        }

        private static BsonExpression ServiceQuery(Guid bankAccountId, Guid contractId, ServiceType serviceType)
        {
            // All three fields must match; Service is compared as the enum's name.
            return Query.And(Query.EQ("BankAccountId", bankAccountId), Query.EQ("ContractId", contractId), Query.EQ("Service", serviceType.ToString()));
        }
    }
}
