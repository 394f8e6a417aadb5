/*
 * Carries the Guid of one order for the SetOrderUntransmitted command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class SetOrderUntransmittedCommand : Command
    {
        public SetOrderUntransmittedCommand(Guid identification, IUserConfig userConfig, IContext context, Guid orderId)
            : base(identification, userConfig, context, CommandType.SetOrderUntransmitted)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get; }

        /// <summary>
        /// Only the base checks apply, and Guid.Empty is not rejected.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
