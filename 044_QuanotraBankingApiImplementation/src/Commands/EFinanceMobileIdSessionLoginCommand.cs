using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in to PostFinance e-finance (MobileId session login).
    /// </summary>
    internal sealed class EFinanceMobileIdSessionLoginCommand : Command
    {
        /// <summary>
        /// The session object is required, while the contract id is not checked.
        /// </summary>
        public EFinanceMobileIdSessionLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, IMobileIdSession session) :
            base(identification, userConfig, context, CommandType.EFinanceMobileIdSessionLogin)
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

        public IMobileIdSession Session { get; }
    }
}
