/*
 * Carries what is needed to create an eFinance contract: contract and bank ids, the login method,
 * the eFinance number and a user id. Check runs the inherited validation and then requires a
 * non-blank eFinance number.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Creates a contract for eFinance.
    /// </summary>
    internal sealed class CreateEFinanceContractCommand : Command
    {
        public CreateEFinanceContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, Guid bankId, EFinanceLoginMethod loginMethod, string eFinanceNumber, string userId) :
            base(identification, userConfig, context, CommandType.CreateEFinanceContract)
        {
            this.ContractId = contractId;
            this.BankId = bankId;
            this.LoginMethod = loginMethod;
            this.EFinanceNumber = eFinanceNumber;
            this.UserId = userId;
        }

        public override void Check()
        {
            base.Check();

            // Whitespace-only numbers fail like null ones, for example " ".
            if (string.IsNullOrWhiteSpace(this.EFinanceNumber))
            {
                throw new ArgumentNullException(nameof(this.EFinanceNumber));
            }
        }

        public Guid ContractId { get; }

        public Guid BankId { get; }

        public EFinanceLoginMethod LoginMethod { get; }

        public string EFinanceNumber { get; }

        /// <summary>
        /// Not validated, so the user id may be null or empty, whatever the login method.
        /// </summary>
        public string UserId { get; }
    }
}
