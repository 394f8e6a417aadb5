/*
 * Registers a new e-finance transmission contract for a bank and then revalidates that bank's
 * accounts. Run creates one processing context and builds the contract through the contract
 * factory, which the engine then stores. Only afterwards does it call the account validation with
 * the same context and the command's bank id, so the validation runs after the contract is
 * created.
 */
using System;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class CreateEFinanceContractCommandRunner : CommandRunner<CreateEFinanceContractCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            this.CreateContract();
            BankAccountHelper.Instance.ValidateBankAccountsAfterContractChange(context, this.Command.BankId);
        }

        private void CreateContract()
        {
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();
            var transmissionContractFactory = InterfaceProvider.Provide<ITransmissionContractFactory>();
            // The title is the e-finance number alone when UserId is null, empty or whitespace;
            // otherwise the user id follows in parentheses, so number 123 with user id abc gives
            // "123 (abc)".
            var title = String.IsNullOrWhiteSpace(this.Command.UserId) ? this.Command.EFinanceNumber : this.Command.EFinanceNumber + " (" + this.Command.UserId + ")";

            transmissionContractEngine.CreateContract(this.Command.UserConfig, transmissionContractFactory.CreateEFinance(this.Command.ContractId, this.Command.BankId, title, this.Command.LoginMethod, this.Command.EFinanceNumber, this.Command.UserId));
        }
    }
}
