/*
 * Carries transaction id pairs for the RemoveReconciliationTransactions command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class RemoveReconciliationTransactionsCommand : Command
    {
        public RemoveReconciliationTransactionsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Tuple<string, string>> transactionsIds)
            : base(identification, userConfig, context, CommandType.RemoveReconciliationTransactions)
        {
            this.TransactionsIds = transactionsIds;
        }

        /// <summary>
        /// The sequence is stored by reference, and the two strings of each tuple are not
        /// interpreted here.
        /// </summary>
        public IEnumerable<Tuple<string, string>> TransactionsIds { get; }

        /// <summary>
        /// Rejects only a null sequence. Empty sequences, and tuples with a null Item1 or Item2,
        /// pass.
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
