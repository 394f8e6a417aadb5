/*
 * Moves a set of payments to one IBAN account, one payment at a time. Each stored payment gets the
 * new account id, and AddAccountingAccountAndValidation recomputes its accounting account and
 * validation. A changed validation is saved. The account change is then written together with that
 * recomputed accounting account.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Dynamic.Factories;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyPaymentsIbanAccountCommandRunner : CommandRunner<ModifyPaymentsIbanAccountCommand>
    {
        public override void Run()
        {
            this.ModifyPayments(this.NewProcessingContext());
        }

        private void ModifyPayments(ProcessingContext context)
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();
            var bankAccountEngine = this.EngineProvider.Get<IBankAccountEngine>();
            var accountingPlanTemplateEngine = this.EngineProvider.Get<IAccountingPlanTemplateEngine>();
            InterfaceProvider.Provide<IDynamicFieldFactory>();

            // Accounts and templates are loaded once and reused for every payment in the loop.
            var accounts = bankAccountEngine.GetAllIbanAccounts(context.Config);
            var accountingPlanTemplates = accountingPlanTemplateEngine.GetAllAccountingPlanTemplates(context.Config);

            // Holds the accounting account of the payment being processed; with no payments it
            // stays empty.
            var accountingAccount = "";

            // With an empty identification list, nothing is read or written.
            foreach (var paymentId in this.Command.PaymentsIdentifications)
            {
                var oldPayment = paymentEngine.GetPayment(this.Command.UserConfig, paymentId);

                // Only the account id is replaced. The payment's other fields keep their stored
                // values when the accounting account is recomputed.
                var newPayment = oldPayment
                    .WithIbanAccountId(this.Command.IbanAccountId)
                    .AddAccountingAccountAndValidation(
                        context,
                        accounts,
                        accountingPlanTemplates);

                // Each payment's own accounting account is written with its account change.
                accountingAccount = newPayment.AccountingAccount;

                // IsEqual compares the recomputed validation with the stored one, and an unchanged
                // validation is not rewritten.
                if (!newPayment.Validation.IsEqual(oldPayment.Validation))
                {
                    paymentEngine.ValidatePayment(
                        context.Config,
                        oldPayment.Identification,
                        newPayment.Validation);
                }

                // The account change is written for each payment, after its validation has been
                // saved.
                paymentEngine.ChangePaymentsIbanAccount(
                        context.Config,
                        new[] { paymentId },
                        this.Command.IbanAccountId,
                        accountingAccount);
            }
        }
    }
}
