/*
 * Applies one payment's edited fields from the command and stores only what changed. The stored
 * payment is copied through a chain of With calls. AddAccountingAccountAndValidation then
 * recomputes its accounting account and validation against every IBAN account and accounting plan
 * template. The field update and the validation update are two separate engine writes, and each is
 * skipped when nothing in it differs.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Dynamic.Factories;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyPaymentCommandRunner : CommandRunner<ModifyPaymentCommand>
    {
        public override void Run()
        {
            this.ModifyPayment(this.NewProcessingContext());
        }

        private void ModifyPayment(ProcessingContext context)
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();
            var bankAccountEngine = this.EngineProvider.Get<IBankAccountEngine>();
            var accountingPlanTemplateEngine = this.EngineProvider.Get<IAccountingPlanTemplateEngine>();
            var dynamicFieldFactory = InterfaceProvider.Provide<IDynamicFieldFactory>();

            var accounts = bankAccountEngine.GetAllIbanAccounts(context.Config);
            var accountingPlanTemplates = accountingPlanTemplateEngine.GetAllAccountingPlanTemplates(context.Config);

            // The payment is read with the command's UserConfig and identified by
            // PaymentIdentification. Its values are the baseline for every comparison below.
            var oldPayment = paymentEngine.GetPayment(this.Command.UserConfig, this.Command.PaymentIdentification);

            var newPayment = oldPayment
                .WithRequestedExecutionDate(this.Command.RequestedExecutionDate)
                .WithIbanAccountId(this.Command.IbanAccountId)
                .WithAmount(this.Command.Amount)
                .WithCommunication(this.Command.Communication)
                .WithCustomAccountingAccount(this.Command.CustomAccountingAccount)
                .WithFields(this.Command.Fields)
                .AddAccountingAccountAndValidation(
                    context,
                    accounts,
                    accountingPlanTemplates);

            // Any difference in date, account, amount, communication, either accounting account or
            // the dynamic fields triggers one ModifyPayment call that rewrites all of them. A
            // payment without RemittanceInformation compares as a null communication. Dynamic
            // fields are compared by the factory's AreEqual rather than by reference.
            if (
                oldPayment.RequestedExecutionDate != newPayment.RequestedExecutionDate ||
                oldPayment.IbanAccountId != newPayment.IbanAccountId ||
                oldPayment.Amount != newPayment.Amount ||
                oldPayment.RemittanceInformation?.Communication != newPayment.RemittanceInformation?.Communication ||
                newPayment.AccountingAccount != oldPayment.AccountingAccount ||
                newPayment.CustomAccountingAccount != oldPayment.CustomAccountingAccount ||
                !dynamicFieldFactory.AreEqual(
                    newPayment.DynamicFields as IDictionary<string, IDynamicField>,
                    oldPayment.DynamicFields as IDictionary<string, IDynamicField>))
            {
                paymentEngine.ModifyPayment(
                    context.Config,
                    oldPayment.Identification,
                    newPayment.RequestedExecutionDate.Value,
                    newPayment.IbanAccountId,
                    newPayment.Amount,
                    newPayment.RemittanceInformation?.Communication,
                    newPayment.AccountingAccount,
                    newPayment.CustomAccountingAccount,
                    newPayment.DynamicFields);
            }

            // Validation is compared with IsEqual independently of the field check above. A
            // changed validation is therefore saved even when no field changed and ModifyPayment
            // was skipped.
            if (!newPayment.Validation.IsEqual(oldPayment.Validation))
            {
                paymentEngine.ValidatePayment(
                    context.Config,
                    oldPayment.Identification,
                    newPayment.Validation);
            }
        }
    }
}
