/*
 * Carries the Guid of one order for the UnarchiveOrder command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class UnarchiveOrderCommand : Command
    {
        public UnarchiveOrderCommand(Guid identification, IUserConfig userConfig, IContext context, Guid orderId)
            : base(identification, userConfig, context, CommandType.UnarchiveOrder)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get; }

        /// <summary>
        /// Only the base checks apply. The Guid itself, even Guid.Empty, is not validated.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
