/*
 * Command of type DisposeIssuer carrying an identification, user config and context; its Check is
 * empty, so neither base nor own validation runs.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    sealed class DisposeIssuerCommand :
        Command
    {
        public DisposeIssuerCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.DisposeIssuer)
        {
        }

        public override void Check()
        {
        }
    }
}
