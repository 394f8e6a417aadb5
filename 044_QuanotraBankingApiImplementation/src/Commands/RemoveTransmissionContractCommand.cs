/*
 * Carries a contract Guid and two optional flags, deactivating on the bank and forcing removal
 * from the system, in a RemoveTransmissionContract command; Check adds no validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Deletes a transmission contract.
    /// </summary>
    internal sealed class RemoveTransmissionContractCommand : Command
    {
        public RemoveTransmissionContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, bool? desactivateOnBank, bool? forceRemoveFromSystem) :
            base(identification, userConfig, context, CommandType.RemoveTransmissionContract)
        {
            this.ContractId = contractId;
            this.DesactivateOnBank = desactivateOnBank;
            this.ForceRemoveFromSystem = forceRemoveFromSystem;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }

        /// <summary>
        /// Both flags are nullable and stored as given, so null stays distinct from false.
        /// </summary>
        public bool? DesactivateOnBank { get; }

        public bool? ForceRemoveFromSystem { get; }
    }
}
