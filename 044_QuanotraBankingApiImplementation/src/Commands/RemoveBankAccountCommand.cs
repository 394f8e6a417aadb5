/*
 * Wraps an account Guid in a RemoveBankAccount command; Check does only the inherited validation,
 * so Guid.Empty is not rejected here.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Removes a bank account from the bank.
    /// </summary>
    internal sealed class RemoveBankAccountCommand : Command
    {
        public RemoveBankAccountCommand(Guid identification, IUserConfig userConfig, IContext context, Guid accountId) :
            base(identification, userConfig, context, CommandType.RemoveBankAccount)
        {
            this.AccountId = accountId;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid AccountId { get; }
    }
}
