/*
 * Carries a free-form string payload for the Dummy command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class DummyCommand : Command
    {
        public DummyCommand(Guid identification, IUserConfig userConfig, IContext context, string payload)
            : base(identification, userConfig, context, CommandType.Dummy)
        {
            this.Payload = payload;
        }

        public string Payload { get; }

        /// <summary>
        /// Does not call base.Check(). The payload may be null or empty and is never validated.
        /// </summary>
        public override void Check()
        {
        }
    }
}
