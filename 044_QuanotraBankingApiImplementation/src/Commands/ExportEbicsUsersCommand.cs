/*
 * Carries a main bank code for an ExportEbicsUsers command; Check runs the inherited validation
 * and then rejects a null code.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Exports the EBICS users.
    /// </summary>
    internal sealed class ExportEbicsUsersCommand : Command
    {
        public ExportEbicsUsersCommand(Guid identification, IUserConfig userConfig, IContext context, string mainBankCode) :
            base(identification, userConfig, context, CommandType.ExportEbicsUsers)
        {
            this.MainBankCode = mainBankCode;
        }

        public override void Check()
        {
            base.Check();

            // Only null fails: an empty or whitespace code such as "" passes, unlike the blank
            // test in GetSettingCommand.
            if (this.MainBankCode is null)
            {
                throw new ArgumentNullException(nameof(this.MainBankCode));
            }
        }

        public string MainBankCode { get; }
    }
}
