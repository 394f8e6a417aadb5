/*
 * Carries the identifier of one order to commit, tagged as a CommitOrder command; Check adds no
 * validation of its own beyond what the base command checks.
 */
using Quanotra.Banking.Api.Commands;
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class CommitOrderCommand : Command
    {

        public CommitOrderCommand(Guid identification, IUserConfig userConfig, Guid? instanceId, Guid orderId) 
            : base(identification, userConfig, instanceId, CommandTypes.CommitOrder)
        {
            OrderId = orderId;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid OrderId { get; }

    }
}
