/*
 * Defines the Initialize command. It carries only the identification, user configuration and
 * context that the base Command takes.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Command with no parameters that uses CommandType.Initialize.
    /// </summary>
    internal sealed class InitializeCommand : Command
    {
        public InitializeCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.Initialize)
        {
        }

        /// <summary>
        /// The body is empty and does not call base.Check, so no checks run for this command.
        /// </summary>
        public override void Check()
        {
        }
    }
}
