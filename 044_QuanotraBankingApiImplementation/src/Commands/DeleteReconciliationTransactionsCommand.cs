/*
 * Carries pairs of string ids naming transactions for the DeleteReconciliationTransactions command
 * type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class DeleteReconciliationTransactionsCommand : Command
    {
        public DeleteReconciliationTransactionsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Tuple<string, string>> transactionsIds)
            : base(identification, userConfig, context, CommandType.DeleteReconciliationTransactions)
        {
            this.TransactionsIds = transactionsIds;
        }

        /// <summary>
        /// The sequence is stored by reference and not copied. Item1 and Item2 of each tuple are
        /// not checked or interpreted in this class.
        /// </summary>
        public IEnumerable<Tuple<string, string>> TransactionsIds { get; }

        /// <summary>
        /// Rejects only a null sequence. An empty sequence, or tuples with null parts, pass.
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
