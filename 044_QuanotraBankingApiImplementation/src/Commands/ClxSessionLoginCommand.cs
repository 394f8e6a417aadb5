using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in (CLX session login).
    /// </summary>
    internal sealed class ClxSessionLoginCommand : Command
    {
        /// <summary>
        /// A null SaveSession stays distinct from false; neither value is checked here.
        /// </summary>
        public ClxSessionLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, bool? saveSession) :
            base(identification, userConfig, context, CommandType.ClxSessionLogin)
        {
            this.ContractId = contractId;
            this.SaveSession = saveSession;
        }

        public override void Check()
        {
            base.Check();
        }

        /// <summary>
        /// The contract id is not checked in Check, so an empty Guid is accepted.
        /// </summary>
        public Guid ContractId { get; }

        public bool? SaveSession { get; }
    }
}
