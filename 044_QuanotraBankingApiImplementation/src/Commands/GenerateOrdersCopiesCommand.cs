/*
 * Requests copies of a set of orders, tagged as a GenerateOrdersCopies command, and rejects a
 * missing id sequence when checked.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class GenerateOrdersCopiesCommand : Command
    {
        public GenerateOrdersCopiesCommand(Guid identification, IUserConfig userConfig, Guid? instanceId, IEnumerable<Guid> ordersIds) 
            : base(identification, userConfig, instanceId, CommandTypes.GenerateOrdersCopies)
        {
            OrdersIds = ordersIds;
        }

        public override void Check()
        {
            base.Check();

            // Only null is rejected; an empty sequence passes, and the ids are kept as the
            // caller's own sequence rather than a copy.
            if (OrdersIds == null)
            {
                throw new ArgumentNullException(nameof(OrdersIds));
            }
        }

        public IEnumerable<Guid> OrdersIds { get; }
    }
}
