/*
 * Parameterless command for the Migrate command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class MigrateCommand : Command
    {
        public MigrateCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.Migrate)
        {
        }

        /// <summary>
        /// Empty and does not call base.Check(), so Check never throws for this command.
        /// </summary>
        public override void Check()
        {
        }
    }
}
