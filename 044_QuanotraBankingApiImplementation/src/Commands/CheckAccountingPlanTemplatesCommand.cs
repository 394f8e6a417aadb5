/*
 * Builds a CheckAccountingPlanTemplates command that carries no data beyond the identification,
 * user configuration and context handed to the base class, and whose Check does only the inherited
 * validation.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Checks if the accounting plan templates have been initialized.
    /// </summary>
    internal sealed class CheckAccountingPlanTemplatesCommand : Command
    {
        public CheckAccountingPlanTemplatesCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.CheckAccountingPlanTemplates)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
