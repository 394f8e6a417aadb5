/*
 * Carries a PaymentStatus to apply, payment ids and an optional order Guid for the
 * SetOrderPaymentsStatus command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class SetOrderPaymentsStatusCommand : Command
    {
        public SetOrderPaymentsStatusCommand(Guid identification, IUserConfig userConfig, IContext context, Guid? orderId, IEnumerable<string> paymentsIdentifications, PaymentStatus status)
            : base(identification, userConfig, context, CommandType.SetOrderPaymentsStatus)
        {
            this.PaymentsIdentifications = paymentsIdentifications;
            this.OrderId = orderId;
            this.Status = status;
        }

        public IEnumerable<string> PaymentsIdentifications { get; }
        /// <summary>
        /// OrderId is nullable here, unlike the Guid in AddPaymentsCommand and
        /// RemovePaymentsCommand, so this command can be built without an order.
        /// </summary>
        public Guid? OrderId { get; }
        public PaymentStatus Status { get; }

        /// <summary>
        /// Only a null id sequence throws. A null OrderId and an empty sequence both pass.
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
