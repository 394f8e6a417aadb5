/*
 * Carries a RemoveDatabases flag for the RepareData command type and reports itself as
 * asynchronous.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class RepareDataCommand : Command
    {
        public RepareDataCommand(Guid identification, IUserConfig userConfig, IContext context, bool removeDatabases)
            : base(identification, userConfig, context, CommandType.RepareData)
        {
            this.RemoveDatabases = removeDatabases;
        }

        public bool RemoveDatabases { get; }

        public override bool IsAsync()
        {
            return true;
        }

        /// <summary>
        /// Empty and without a base.Check() call, so Check never throws for this command.
        /// </summary>
        public override void Check()
        {
        }
    }
}
