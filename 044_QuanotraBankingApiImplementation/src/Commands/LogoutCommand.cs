/*
 * Wraps a contract Guid in a Logout command; Check does only the inherited validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Logs out the contract.
    /// </summary>
    internal sealed class LogoutCommand : Command
    {
        public LogoutCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId) :
            base(identification, userConfig, context, CommandType.Logout)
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
