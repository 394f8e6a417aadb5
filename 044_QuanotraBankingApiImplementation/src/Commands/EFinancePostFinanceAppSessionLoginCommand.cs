using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in to PostFinance e-finance (PostFinanceApp session login).
    /// </summary>
    internal sealed class EFinancePostFinanceAppSessionLoginCommand : Command
    {
        /// <summary>
        /// The session object is required, while the contract id is not checked.
        /// </summary>
        public EFinancePostFinanceAppSessionLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, IPostFinanceAppSession session) :
            base(identification, userConfig, context, CommandType.EFinancePostFinanceAppSessionLogin)
        {
            this.ContractId = contractId;
            this.Session = session;
        }

        public override void Check()
        {
            base.Check();

            // A missing session leaves this login nothing to continue from, so Check rejects it.
            if (this.Session is null)
            {
                throw new ArgumentNullException(nameof(this.Session));
            }
        }

        public Guid ContractId { get; }

        public IPostFinanceAppSession Session { get; }
    }
}
