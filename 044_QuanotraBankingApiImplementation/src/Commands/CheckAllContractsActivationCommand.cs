/*
 * Builds a CheckAllContractsActivation command whose only payload is an optional logout flag;
 * Check adds no validation of its own.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Checks the activation of all contracts.
    /// </summary>
    internal sealed class CheckAllContractsActivationCommand : Command
    {
        public CheckAllContractsActivationCommand(Guid identification, IUserConfig userConfig, IContext context, bool? logout) :
            base(identification, userConfig, context, CommandType.CheckAllContractsActivation)
        {
            this.Logout = logout;
        }

        public override void Check()
        {
            base.Check();
        }

        /// <summary>
        /// Nullable, so the caller may leave the flag unset; null is stored as given and is never
        /// replaced by a default here.
        /// </summary>
        public bool? Logout { get; }
    }
}
