/*
 * Command of type RemoveEndpoint with an empty Check; BroadcastManager and EndpointManager both
 * treat this type as removing the sender.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    sealed class RemoveEndpointCommand :
        Command
    {
        public RemoveEndpointCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.RemoveEndpoint)
        {
        }

        public override void Check()
        {
        }
    }
}
