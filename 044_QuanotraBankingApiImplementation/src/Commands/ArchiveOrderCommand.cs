/*
 * Wraps one order Guid in an ArchiveOrder command whose Check adds nothing to the inherited
 * validation, so any Guid, Guid.Empty included, gets through here.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Archives a bank payment order.
    /// </summary>
    internal sealed class ArchiveOrderCommand : Command
    {
        public ArchiveOrderCommand(Guid identification, IUserConfig userConfig, IContext context, Guid orderId) :
            base(identification, userConfig, context, CommandType.ArchiveOrder)
        {
            this.OrderId = orderId;
        }

        public override void Check()
        {
            base.Check();
        }

        /// <summary>
        /// Get-only and set only by the constructor, so the order id cannot change after the
        /// command is built.
        /// </summary>
        public Guid OrderId { get; }
    }
}
