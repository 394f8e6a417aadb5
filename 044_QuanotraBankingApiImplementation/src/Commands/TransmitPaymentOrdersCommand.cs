/*
 * Carries the ids of the payment orders to transmit plus optional logout and forced-offline flags
 * in a TransmitPaymentOrders command. Check runs the inherited validation and then rejects a null
 * id sequence.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Transmits a number of bank payment orders.
    /// </summary>
    internal sealed class TransmitPaymentOrdersCommand : Command
    {
        public TransmitPaymentOrdersCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Guid> ordersIds, bool? logout, bool? forceOfflineTransmission) :
            base(identification, userConfig, context, CommandType.TransmitPaymentOrders)
        {
            this.OrdersIds = ordersIds;

            this.Logout = logout;
            this.ForceOfflineTransmission = forceOfflineTransmission;
        }

        public override void Check()
        {
            base.Check();

            // Only null fails: an empty sequence passes, and duplicate or Guid.Empty ids are not
            // detected here.
            if (this.OrdersIds is null)
            {
                throw new ArgumentNullException(nameof(this.OrdersIds));
            }
        }

        public IEnumerable<Guid> OrdersIds { get; }

        /// <summary>
        /// Both flags are nullable and stored as given, so null stays distinct from false.
        /// </summary>
        public bool? ForceOfflineTransmission { get; }

        public bool? Logout { get; }
    }
}
