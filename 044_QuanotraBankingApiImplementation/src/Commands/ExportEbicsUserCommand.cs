/*
 * Wraps a single contract Guid in an ExportEbicsUser command; Check adds nothing to the inherited
 * validation, so any Guid is accepted.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Exports an EBICS user.
    /// </summary>
    internal sealed class ExportEbicsUserCommand : Command
    {
        public ExportEbicsUserCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId) :
            base(identification, userConfig, context, CommandType.ExportEbicsUser)
        {
            this.ContractId = contractId;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }
    }
}
