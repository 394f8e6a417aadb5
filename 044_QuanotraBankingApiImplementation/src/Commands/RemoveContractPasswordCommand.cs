/*
 * Wraps a contract Guid in a RemoveContractPassword command; Check adds nothing to the inherited
 * validation, so any Guid is accepted here.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Removes the contract password.
    /// </summary>
    internal sealed class RemoveContractPasswordCommand : Command
    {
        public RemoveContractPasswordCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId) :
            base(identification, userConfig, context, CommandType.RemoveContractPassword)
        {
            this.ContractId = contractId;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }
    }
}
