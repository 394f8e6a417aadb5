using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in to PostFinance e-finance (PostFinanceId login).
    /// </summary>
    internal sealed class EFinancePostFinanceIdLoginCommand : Command
    {
        /// <summary>
        /// Password is not checked here, so a null password passes Check.
        /// </summary>
        public EFinancePostFinanceIdLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, string password, bool? savePassword) :
            base(identification, userConfig, context, CommandType.EFinancePostFinanceIdLogin)
        {
            this.ContractId = contractId;
            this.Password = password;
            this.SavePassword = savePassword;
        }

        public override void Check()
        {
            base.Check();
        }

        public Guid ContractId { get; }

        public string Password { get; }

        public bool? SavePassword { get; }
    }
}
