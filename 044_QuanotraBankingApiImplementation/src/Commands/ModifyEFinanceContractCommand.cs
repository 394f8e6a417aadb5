/*
 * Carries a contract Guid, an optional deactivation flag and a login method in a
 * ModifyEFinanceContract command; Check adds no validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Modifies a contract for eFinance.
    /// </summary>
    internal sealed class ModifyEFinanceContractCommand : Command
    {
        public ModifyEFinanceContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, bool? desactivated, EFinanceLoginMethod loginMethod) :
            base(identification, userConfig, context, CommandType.ModifyEFinanceContract)
        {
            this.ContractId = contractId;
            this.Desactivated = desactivated;
            this.LoginMethod = loginMethod;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }

        public bool? Desactivated { get; }

        /// <summary>
        /// Unlike Desactivated, this is not nullable, so every command carries a concrete login
        /// method value.
        /// </summary>
        public EFinanceLoginMethod LoginMethod { get; }
    }
}
