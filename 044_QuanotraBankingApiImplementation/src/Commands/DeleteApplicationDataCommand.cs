using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Command with no parameters that wipes the issuer's data, and reports itself as asynchronous.
    /// </summary>
    internal sealed class DeleteApplicationDataCommand : Command
    {
        public DeleteApplicationDataCommand(Guid identification, IUserConfig userConfig, IContext context)
            : base(identification, userConfig, context, CommandType.DeleteApplicationData)
        {
        }

        public override bool IsAsync()
        {
            return true;
        }

        /// <summary>
        /// Only the base checks run.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
