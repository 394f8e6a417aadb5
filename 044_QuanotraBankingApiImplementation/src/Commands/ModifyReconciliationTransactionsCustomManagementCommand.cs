/*
 * Pairs one CustomTransactionManagement value with a sequence of transaction id pairs for the
 * ModifyReconciliationTransactionsCustomManagement command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ModifyReconciliationTransactionsCustomManagementCommand : Command
    {
        public ModifyReconciliationTransactionsCustomManagementCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Tuple<string, string>> transactionsIds, CustomTransactionManagement customManagement)
            : base(identification, userConfig, context, CommandType.ModifyReconciliationTransactionsCustomManagement)
        {
            this.TransactionsIds = transactionsIds;
            this.CustomManagement = customManagement;
        }

        public IEnumerable<Tuple<string, string>> TransactionsIds { get; }
        public CustomTransactionManagement CustomManagement { get; }

        /// <summary>
        /// After the base checks, a null id sequence throws. An empty sequence passes, and
        /// CustomManagement, a non-nullable enum, is not checked against its defined values.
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
