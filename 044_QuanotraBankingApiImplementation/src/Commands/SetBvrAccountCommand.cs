/*
 * Carries the bank account to mark as a BVR account in a SetBvrAccount command; Check runs the
 * inherited validation and then requires the account to be non-null.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Sets a bank account to be a BVR account.
    /// </summary>
    internal sealed class SetBvrAccountCommand : Command
    {
        public SetBvrAccountCommand(Guid identification, IUserConfig userConfig, IContext context, IBankAccount account) :
            base(identification, userConfig, context, CommandType.SetBvrAccount)
        {
            this.Account = account;
        }

        public override void Check()
        {
            base.Check();

            // Only the reference is tested; the account's own fields are not examined.
            if (this.Account is null)
            {
                throw new ArgumentNullException(nameof(this.Account));
            }
        }

        public IBankAccount Account { get; }
    }
}
