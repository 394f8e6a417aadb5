/*
 * Carries the Guid of one order for the DeleteOrder command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class DeleteOrderCommand : Command
    {
        public DeleteOrderCommand(Guid identification, IUserConfig userConfig, IContext context, Guid orderId)
            : base(identification, userConfig, context, CommandType.DeleteOrder)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get; }

        /// <summary>
        /// Only the base checks apply. OrderId cannot be null, and Guid.Empty is not rejected here.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
