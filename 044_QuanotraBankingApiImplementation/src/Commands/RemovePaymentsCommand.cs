/*
 * Carries payment ids and the Guid of an order for the RemovePayments command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class RemovePaymentsCommand : Command
    {
        public RemovePaymentsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> paymentsIdentifications, Guid orderId)
            : base(identification, userConfig, context, CommandType.RemovePayments)
        {
            this.OrderId = orderId;
            this.PaymentsIdentifications = paymentsIdentifications;
        }

        public IEnumerable<string> PaymentsIdentifications { get; }
        public Guid OrderId { get; }

        /// <summary>
        /// Only a null id sequence throws. OrderId is a non-nullable Guid, so Guid.Empty passes,
        /// and an empty id sequence passes too.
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
