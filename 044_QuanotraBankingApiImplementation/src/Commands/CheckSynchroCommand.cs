/*
 * Puts a Synchro server URL into a CheckSynchro command; Check adds no validation to the inherited
 * one.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Checks the connection to Synchro server.
    /// </summary>
    internal sealed class CheckSynchroCommand : Command
    {
        public CheckSynchroCommand(Guid identification, IUserConfig userConfig, IContext context, String synchroUrl)
            : base(identification, userConfig, context, CommandType.CheckSynchro)
        {
            this.SynchroUrl = synchroUrl;
        }

        /// <summary>
        /// The URL gets no test of its own, so null, empty or malformed values pass Check
        /// unchanged.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }

        public string SynchroUrl { get; }
    }
}
