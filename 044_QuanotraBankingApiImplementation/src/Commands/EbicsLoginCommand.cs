using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in to EBICS.
    /// </summary>
    internal sealed class EbicsLoginCommand : Command
    {
        /// <summary>
        /// Password is not checked here, so a null password passes Check.
        /// </summary>
        public EbicsLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, string password, bool? savePassword) :
            base(identification, userConfig, context, CommandType.EbicsLogin)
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
