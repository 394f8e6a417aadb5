/*
 * Carries a contract Guid and an optional deactivation flag in a ModifyClxContract command; Check
 * adds no validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Modifies a contract for Clearing (Clx).
    /// </summary>
    internal sealed class ModifyClxContractCommand : Command
    {
        public ModifyClxContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, bool? desactivated) :
            base(identification, userConfig, context, CommandType.ModifyClxContract)
        {
            this.ContractId = contractId;
            this.Desactivated = desactivated;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }

        /// <summary>
        /// Nullable: null carries no deactivation value, unlike an explicit true or false.
        /// </summary>
        public bool? Desactivated { get; }
    }
}
