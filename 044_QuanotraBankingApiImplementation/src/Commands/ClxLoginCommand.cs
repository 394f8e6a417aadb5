using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in.
    /// </summary>
    internal sealed class ClxLoginCommand : Command
    {
        /// <summary>
        /// The contract id is stored without a check, so an empty Guid passes Check.
        /// </summary>
        public ClxLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId) :
            base(identification, userConfig, context, CommandType.ClxLogin)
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
