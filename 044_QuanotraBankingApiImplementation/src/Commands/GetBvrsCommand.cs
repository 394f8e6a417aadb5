/*
 * Command of type GetBvrs built from an identification, user config and context; its Check adds
 * nothing and only defers to the base validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    sealed class GetBvrsCommand :
        Command
    {
        public GetBvrsCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.GetBvrs)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
