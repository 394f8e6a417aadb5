/*
 * Carries payment ids for the DeletePayments command type, and Check requires the id sequence to
 * be non-null after the base checks.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class DeletePaymentsCommand : Command
    {
        public DeletePaymentsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> paymentsIdentifications)
            : base(identification, userConfig, context, CommandType.DeletePayments)
        {
            this.PaymentsIdentifications = paymentsIdentifications;
        }

        public IEnumerable<string> PaymentsIdentifications { get; }

        /// <summary>
        /// An empty sequence passes, and null or duplicate ids inside the sequence are not filtered
        /// out here.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.PaymentsIdentifications is null)
            {
                throw new ArgumentNullException(nameof(this.PaymentsIdentifications));
            }
        }
    }
}
