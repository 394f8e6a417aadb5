/*
 * Holds payment ids, the Guid of a target order and an optional execution date for the AddPayments
 * command type. The id sequence is stored by reference and not copied, so a lazy sequence is
 * evaluated only when something enumerates it.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class AddPaymentsCommand : Command
    {
        public AddPaymentsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> paymentsIdentifications, Guid orderId, DateTime? requestedExecutionDate)
            : base(identification, userConfig, context, CommandType.AddPayments)
        {
            this.PaymentsIdentifications = paymentsIdentifications;
            this.OrderId = orderId;
            this.RequestedExecutionDate = requestedExecutionDate;
        }

        public IEnumerable<string> PaymentsIdentifications { get; }
        public Guid OrderId { get; }
        public DateTime? RequestedExecutionDate { get; }

        /// <summary>
        /// Only a null id sequence is rejected. An empty sequence, Guid.Empty for OrderId and a
        /// null RequestedExecutionDate all pass.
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
