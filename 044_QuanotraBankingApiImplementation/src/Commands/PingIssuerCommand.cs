/*
 * Command of type PingIssuer. Check is overridden empty, so no validation runs, and
 * BroadcastManager ignores this type when tracking URLs.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    sealed class PingIssuerCommand :
        Command
    {
        public PingIssuerCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.PingIssuer)
        {
        }

        public override void Check()
        {
        }
    }
}
