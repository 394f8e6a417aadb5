/*
 * Carries transaction id pairs and a synchro URL for the UnreconciliateTransactions command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class UnreconciliateTransactionsCommand : Command
    {
        public UnreconciliateTransactionsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Tuple<string, string>> transactionsIds, string synchroUrl)
            : base(identification, userConfig, context, CommandType.UnreconciliateTransactions)
        {
            this.TransactionsIds = transactionsIds;
            this.SynchroUrl = synchroUrl;
        }

        public IEnumerable<Tuple<string, string>> TransactionsIds { get; }
        public string SynchroUrl { get; }

        /// <summary>
        /// A null TransactionsIds throws after the base checks, unlike ReconciliateCommand, which
        /// accepts null. SynchroUrl and the tuple contents are not checked.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.TransactionsIds is null)
            {
                throw new ArgumentNullException(nameof(this.TransactionsIds));
            }
        }

    }
}
