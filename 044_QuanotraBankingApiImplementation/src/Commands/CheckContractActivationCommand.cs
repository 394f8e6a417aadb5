/*
 * Pairs a contract Guid with an optional logout flag in a CheckContractActivation command; Check
 * does only the inherited validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Checks the activation of a contract.
    /// </summary>
    internal sealed class CheckContractActivationCommand : Command
    {
        public CheckContractActivationCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, bool? logout) :
            base(identification, userConfig, context, CommandType.CheckContractActivation)
        {
            this.ContractId = contractId;
            this.Logout = logout;
        }

        public override void Check()
        {
            base.Check();
        }

        /// <summary>
        /// Not checked here, so Guid.Empty is accepted like any other id.
        /// </summary>
        public Guid ContractId { get; }

        /// <summary>
        /// Null is kept as null and is not turned into false.
        /// </summary>
        public bool? Logout { get; }
    }
}
