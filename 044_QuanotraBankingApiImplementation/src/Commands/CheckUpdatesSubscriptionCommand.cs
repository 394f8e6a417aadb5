/*
 * Builds a CheckUpdatesSubscription command with no payload; Check does only the inherited
 * validation, and the command marks itself stateless.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Checks if the updates subscription has been initialized.
    /// </summary>
    internal sealed class CheckUpdatesSubscriptionCommand : Command
    {
        public CheckUpdatesSubscriptionCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.CheckUpdatesSubscription)
        {
        }

        public override void Check()
        {
            base.Check();
        }

        /// <summary>
        /// Returns true whatever the user configuration or context, so every instance reports
        /// itself as stateless.
        /// </summary>
        public override bool IsStateless()
        {
            return true;
        }
    }
}
