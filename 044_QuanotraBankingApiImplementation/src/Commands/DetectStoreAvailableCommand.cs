/*
 * Parameterless command for the DetectStoreAvailable command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class DetectStoreAvailableCommand : Command
    {
        public DetectStoreAvailableCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.DetectStoreAvailable)
        {
        }

        /// <summary>
        /// Empty and does not call base.Check(), so no validation runs for this command.
        /// </summary>
        public override void Check()
        {
        }
    }
}
