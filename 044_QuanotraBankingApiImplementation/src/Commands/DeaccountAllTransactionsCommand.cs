/*
 * Carries a synchro URL for the DeaccountAllTransactions command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class DeaccountAllTransactionsCommand : Command
    {
        public DeaccountAllTransactionsCommand(Guid identification, IUserConfig userConfig, IContext context, string synchroUrl)
            : base(identification, userConfig, context, CommandType.DeaccountAllTransactions)
        {
            this.SynchroUrl = synchroUrl;
        }

        public string SynchroUrl { get; }

        /// <summary>
        /// Adds nothing to the base checks, so a null or empty SynchroUrl is accepted.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
