/*
 * Defines the RemoveBroadcastEndpoint command, which takes only the base Command's identification,
 * configuration and context.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    sealed class RemoveBroadcastEndpointCommand :
        Command
    {
        public RemoveBroadcastEndpointCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.RemoveBroadcastEndpoint)
        {
        }

        /// <summary>
        /// The empty body skips base.Check, so no checks run.
        /// </summary>
        public override void Check()
        {
        }
    }
}
