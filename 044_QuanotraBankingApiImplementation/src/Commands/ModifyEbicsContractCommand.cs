/*
 * Carries a contract Guid, an optional deactivation flag and a bank-signing flag in a
 * ModifyEbicsContract command; Check adds no validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Modifies a contract for EBICS.
    /// </summary>
    internal sealed class ModifyEbicsContractCommand : Command
    {
        public ModifyEbicsContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, bool? desactivated, bool useBankSigningService) :
            base(identification, userConfig, context, CommandType.ModifyEbicsContract)
        {
            this.ContractId = contractId;
            this.Desactivated = desactivated;
            this.UseBankSigningService = useBankSigningService;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }

        public bool? Desactivated { get; }

        /// <summary>
        /// A plain bool, unlike the nullable flag in CreateEbicsContractCommand, so every modify
        /// command states true or false explicitly.
        /// </summary>
        public bool UseBankSigningService { get; }
    }
}
