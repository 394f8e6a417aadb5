/*
 * Carries a synchro URL for the ReaccountAllTransactions command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ReaccountAllTransactionsCommand : Command
    {
        public ReaccountAllTransactionsCommand(Guid identification, IUserConfig userConfig, IContext context, string synchroUrl)
            : base(identification, userConfig, context, CommandType.ReaccountAllTransactions)
        {
            this.SynchroUrl = synchroUrl;
        }

        public string SynchroUrl { get; }

        /// <summary>
        /// No checks beyond the base ones, so SynchroUrl may be null, empty or malformed.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
