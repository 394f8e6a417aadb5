/*
 * Carries an Enabled flag and a synchro URL for the SetReconciliationActivation command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class SetReconciliationActivationCommand : Command
    {
        public SetReconciliationActivationCommand(Guid identification, IUserConfig userConfig, IContext context, bool enabled, string synchroUrl)
            : base(identification, userConfig, context, CommandType.SetReconciliationActivation)
        {
            this.Enabled = enabled;
            this.SynchroUrl = synchroUrl;
        }

        public bool Enabled { get; }
        public string SynchroUrl { get; }

        /// <summary>
        /// No checks beyond the base ones. SynchroUrl is accepted even when null, whether Enabled
        /// is true or false.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
