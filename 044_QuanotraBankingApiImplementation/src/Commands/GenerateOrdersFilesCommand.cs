/*
 * Carries the Guids of orders for the GenerateOrdersFiles command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class GenerateOrdersFilesCommand : Command
    {
        public GenerateOrdersFilesCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<Guid> ordersIds)
            : base(identification, userConfig, context, CommandType.GenerateOrdersFiles)
        {
            this.OrdersIds = ordersIds;
        }

        public IEnumerable<Guid> OrdersIds { get; }
        /// <summary>
        /// After the base checks, only a null sequence throws. An empty sequence or repeated Guids
        /// pass through unchanged.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.OrdersIds is null)
            {
                throw new ArgumentNullException(nameof(this.OrdersIds));
            }
        }
    }
}
