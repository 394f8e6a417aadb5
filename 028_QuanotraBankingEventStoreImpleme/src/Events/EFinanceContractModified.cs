/*
 * Domain event recording a change to an EFinance contract, exposing the contract id, a nullable
 * deactivation flag and the login method as read-only properties.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EFinanceContractModified : DomainEvent, IEFinanceContractModified
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// Hands id, creation date and version to DomainEvent with the name
        /// "EFinanceContractModified". The name is a literal, so renaming the class leaves the
        /// stored event name unchanged.
        /// </summary>
        public EFinanceContractModified(Guid id, DateTime creationDate, int version, Guid contractId, bool? desactivated, EFinanceLoginMethod loginMethod)
             : base(id, "EFinanceContractModified", creationDate, version)
        {
            this.ContractId = contractId;
            this.Desactivated = desactivated;
            this.LoginMethod = loginMethod;
        }

        public Guid ContractId { get; }

        public bool? Desactivated { get; }

        public EFinanceLoginMethod LoginMethod { get; }
    }
}
