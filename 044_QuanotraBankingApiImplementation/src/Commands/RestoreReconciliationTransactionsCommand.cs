/*
 * Carries transaction id pairs for the RestoreReconciliationTransactions command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class RestoreReconciliationTransactionsCommand : Command
    {
        public RestoreReconciliationTransactionsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Tuple<string, string>> transactionsIds)
            : base(identification, userConfig, context, CommandType.RestoreReconciliationTransactions)
        {
            this.TransactionsIds = transactionsIds;
        }

        /// <summary>
        /// The sequence is stored by reference and not copied, and the tuple contents are not
        /// interpreted here.
        /// </summary>
        public IEnumerable<Tuple<string, string>> TransactionsIds { get; }

        /// <summary>
        /// Rejects only a null sequence. Empty sequences, and tuples with null parts, pass.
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
