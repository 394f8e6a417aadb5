/*
 * Parameterless command for the CreateBackup command type that reports itself as asynchronous.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class CreateBackupCommand : Command
    {
        public CreateBackupCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.CreateBackup)
        {
        }

        public override bool IsAsync()
        {
            return true;
        }

        /// <summary>
        /// Left empty and does not call base.Check(), so any validation in the base class is
        /// skipped for this command.
        /// </summary>
        public override void Check()
        {
        }
    }
}
