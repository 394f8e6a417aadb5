/*
 * Enriches, validates and records the transmission of atomic payments through the banking engines.
 * AddInformationAndValidation runs each payment through a fixed chain: guess its type, guess the
 * creditor's bank code type, guess the creditor's country, choose an accounting account and
 * validate, then add type information. CompleteAndValidate reuses the accounting and validation
 * step on stored payments and saves only the values that changed. UpdateAsTransmitted records
 * transmission status on an order and its payments, and may also mark them executed.
 * Reconciliation follows the "Reconciliation.Enabled" setting, which counts as on only when it
 * reads "true" in any letter case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Business.Payment.Validation;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal static class PaymentsExtensions
    {
        /// <summary>
        /// Hands the work to the IPaymentGuesser, with the IBAN and the optional payment type as
        /// hints, and returns the institution the guesser builds.
        /// </summary>
        public static IFinancialInstitution GuessBankCodeType(
            this IFinancialInstitution institution,
            Base.Config.IUserConfig config,
            string iban,
            PaymentType? paymentType = null)
        {
            return InterfaceProvider
                .Provide<IPaymentGuesser>()
                .WithGuessedBankCodeType(config, institution, iban, paymentType);
        }

        public static IEnumerable<IAtomicPayment> AddInformationAndValidation(this IEnumerable<IAtomicPayment> payments, ProcessingContext context)
        {
            // Accounts and templates are loaded once per call and shared by every payment in the
            // chain.
            var accountEngine = context.Provider.Get<IBankAccountEngine>();
            var templateEngine = context.Provider.Get<IAccountingPlanTemplateEngine>();

            var accounts = accountEngine.GetAllIbanAccounts(context.Config);
            var templates = templateEngine.GetAllAccountingPlanTemplates(context.Config);

            // GuessType must run first because later steps convert payment.Type to PaymentType.
            // ToList runs the whole chain now, so the guessers run once rather than on each
            // enumeration of the result.
            return payments
                .Select(p => p.GuessType(context.Config))
                .Select(p => p.GuessBankCodeType(context.Config))
                .Select(p => p.GuessCreditorCountry(context.Config))
                .Select(p => p.AddAccountingAccountAndValidation(context, accounts, templates))
                .Select(p => p.GenerateTypeInformation())
                .ToList();
        }
        /// <summary>
        /// Each payment must have a RequestedExecutionDate, because its Value is read whenever the
        /// accounting account changes.
        /// </summary>
        public static void CompleteAndValidate(this IEnumerable<IAtomicPayment> payments, ProcessingContext context)
        {
            var accountEngine = context.Provider.Get<IBankAccountEngine>();
            var templateEngine = context.Provider.Get<IAccountingPlanTemplateEngine>();

            var ibanAccounts = accountEngine.GetAllIbanAccounts(context.Config);
            var templates = templateEngine.GetAllAccountingPlanTemplates(context.Config);

            var paymentEngine = context.Provider.Get<IPaymentEngine>();

            foreach (var payment in payments)
            {
                // Recomputes the account and validation, then compares them with the stored values
                // so the engines are called only for real changes.
                var modifiedPayment = payment.AddAccountingAccountAndValidation(context, ibanAccounts, templates);

                // If the payment is modified, save the new values
                if (modifiedPayment.AccountingAccount != payment.AccountingAccount)
                {
                    // Only the accounting account is new here; every other field is passed back
                    // unchanged, and dynamic fields are passed as null.
                    paymentEngine.ModifyPayment(
                        context.Config,
                        payment.Identification,
                        payment.RequestedExecutionDate!.Value,
                        payment.IbanAccountId,
                        payment.Amount,
                        payment.RemittanceInformation?.Communication,
                        modifiedPayment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        (Dictionary<string, IDynamicField>)null);
                }

                // Validation is saved separately, so a payment can have its account rewritten, its
                // validation saved, both, or neither.
                if (!modifiedPayment.Validation.IsEqual(payment.Validation))
                {
                    paymentEngine.ValidatePayment(context.Config, payment.Identification, modifiedPayment.Validation);
                }
            }
        }

        public static IAtomicPayment AddAccountingAccountAndValidation(
            this IAtomicPayment payment,
            ProcessingContext context,
            IEnumerable<IIbanAccount> ibanAccounts,
            IEnumerable<IAccountingPlanTemplate> templates)
        {
            // SingleOrDefault throws if two accounts share the id; the check below throws if none
            // matches.
            var account = ibanAccounts.SingleOrDefault(account => account.Identification == payment.IbanAccountId);

            if (account == null)
            {
                throw new Exception($"Iban account id {payment.IbanAccountId} does not exist in store");
            }

            var reconciliationSending = context.Settings.Get("Reconciliation.Enabled", false);
            // For example "True" or "TRUE" turns reconciliation on, while "yes", "1", blank or a
            // missing value leave it off.
            var reconciliationEnabled = !string.IsNullOrWhiteSpace(reconciliationSending) && reconciliationSending.ToLowerInvariant() == "true";
            // The current plan for the execution date goes to the validator, while the account
            // number comes from the fallback plan below.
            var plan = AccountingPlansHelper.Instance.GetCurrentPlan(payment.RequestedExecutionDate, templates, account.DefaultAccountingPlan, account.AccountingPlans) as IIbanAccountingPlan;
            // Picks the first fallback plan that has a non-blank number on the side in use:
            // TransitIssuedDebits when reconciling, Assets otherwise.
            var fallbackPlan = AccountingPlansHelper.Instance.GetFirstFallbackPlan<IIbanAccountingPlan>(payment.RequestedExecutionDate, templates, account.DefaultAccountingPlan, account.AccountingPlans,
                (template, plan) =>
                {
                    if (!reconciliationEnabled)
                    {
                        return !string.IsNullOrWhiteSpace(plan?.Assets?.AccountNumber);
                    }

                    return !string.IsNullOrWhiteSpace(plan?.TransitIssuedDebits?.AccountNumber);
                });

            // Stays null when no plan qualifies, and the validator then checks the payment without
            // an accounting account.
            var accountingAccount = reconciliationEnabled ? fallbackPlan?.TransitIssuedDebits?.AccountNumber : fallbackPlan?.Assets?.AccountNumber;
            // The validator gets the payment with the chosen account already set, so it checks the
            // same value that is returned.
            var validation = InterfaceProvider
                .Provide<IPaymentValidator>()
                .Validate(context.Config, payment.Type.ToEnum<PaymentType>(), payment.WithAccountingAccount(accountingAccount), account.Iban, plan, reconciliationEnabled);

            return payment
                .WithAccountingAccount(accountingAccount)
                .WithValidation(validation);
        }

        /// <summary>
        /// The account is used as an IIbanAccount; its IBAN and title go into every transmission
        /// info and into the executed call.
        /// </summary>
        public static void UpdateAsTransmitted(this IOrderInfo orderInfo, ProcessingContext context, TransmissionStatus transmissionStatus)
        {
            var accountEngine = context.Provider.Get<IBankAccountEngine>();
            var paymentEngine = context.Provider.Get<IPaymentEngine>();
            var orderEngine = context.Provider.Get<IOrderEngine>();

            var transmissionInfoFactory = InterfaceProvider.Provide<IPaymentTransmissionInfoFactory>();

            var rawBankAccount = accountEngine.GetAccount(context.Config, orderInfo.IbanAccountId);
            var ibanAccount = rawBankAccount as IIbanAccount;

            // The order status is set before its payments are updated.
            orderEngine.SetOrderTransmissionStatus(context.Config, orderInfo.Identification, transmissionStatus);

            // Each payment is fetched by id; ToArray builds every transmission info before the
            // engine call.
            paymentEngine.SetPaymentsAsTransmitted(
                context.Config,
                orderInfo.Payments.Select(paymentId =>
                {
                    var payment = paymentEngine.GetPayment(context.Config, paymentId);

                    return transmissionInfoFactory.Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.RequestedExecutionDate!.Value,
                        ibanAccount.Iban,
                        ibanAccount.Title,
                        payment.RemittanceInformation?.Communication,
                        payment.CustomAccountingAccount.EnsureNull() ?? payment.AccountingAccount,
                        IsReconciliationEnabled(ibanAccount, context),
                        transmissionStatus);
                }).ToArray());

            // Reads the global flag only, so an account that sets IgnoreReconciliation still skips
            // the executed step below while the flag is on.
            var reconciliationSending = context.Settings.Get("Reconciliation.Enabled", false);
            var reconciliationEnabled = !string.IsNullOrWhiteSpace(reconciliationSending) && reconciliationSending.ToLowerInvariant() == "true" ? 1 : 0;
            var defaultStrategy = ibanAccount.GenerationOptions?.ExecutionStatusStrategy ?? ExecutionStatusStrategy.WhenTransmitted;

            // Payments are marked as executed right away only when reconciliation is off and the
            // account's strategy is WhenTransmitted, which is also the default when no generation
            // options exist. Otherwise execution is left to a later step.
            if (reconciliationEnabled == 0 && defaultStrategy == ExecutionStatusStrategy.WhenTransmitted)
            {
                // Sends an empty list and a null date for every payment id.
                orderEngine.SetPaymentsExecuted(
                    context.Config,
                    orderInfo.Identification,
                    ibanAccount.Iban,
                    ibanAccount.Title,
                    IsReconciliationEnabled(ibanAccount, context),
                    new List<string>(),
                    orderInfo.Payments.Select(paymentId => new Tuple<string, DateTime?>(paymentId, null)).ToArray());
            }
        }

        /// <summary>
        /// True only when the global setting reads "true" and the account does not set
        /// IgnoreReconciliation.
        /// </summary>
        public static bool IsReconciliationEnabled(this IIbanAccount ibanAccount, ProcessingContext context)
        {
            var reconciliationSending = context.Settings.Get("Reconciliation.Enabled", false);
            var reconciliationEnabled = !string.IsNullOrWhiteSpace(reconciliationSending) && reconciliationSending.ToLowerInvariant() == "true";

            if (reconciliationEnabled)
            {
                return !(ibanAccount?.AccountingOptions?.IgnoreReconciliation).ToValue();
            }

            return false;
        }

        /// <summary>
        /// Copies the incoming validation onto the factory's result, so the validation from the
        /// step before is kept.
        /// </summary>
        public static IAtomicPayment GenerateTypeInformation(this IAtomicPayment payment)
        {
            return InterfaceProvider.Provide<IPaymentTypeFactory>().AddTypeInformation(payment.Type.ToEnum<PaymentType>(), payment).WithValidation(payment.Validation);
        }

        /// <summary>
        /// Rebuilds the creditor with the same name, address and account, and only its financial
        /// institution refined; a creditor with no institution gets null.
        /// </summary>
        private static IAtomicPayment GuessBankCodeType(this IAtomicPayment payment, Base.Config.IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IPartyFactory>();
            return payment.WithCreditor(
                factory.Create(
                    payment.Creditor?.Name,
                    payment.Creditor?.Address,
                    payment.Creditor?.Account,
                    payment.Creditor?.FinancialInstitution?.GuessBankCodeType(config, payment.Creditor?.Account?.Iban, payment.Type.ToEnum<PaymentType>())));
        }

        /// <summary>
        /// The guesser receives the whole creditor and returns the creditor that is stored on the
        /// payment.
        /// </summary>
        private static IAtomicPayment GuessCreditorCountry(this IAtomicPayment payment, Base.Config.IUserConfig config) =>
            payment.WithCreditor(
                InterfaceProvider
                .Provide<IPaymentGuesser>()
                .WithGuessedCountry(config, payment.Creditor));

        private static IAtomicPayment GuessType(this IAtomicPayment payment, Base.Config.IUserConfig config)
        {
            // do not override type if sent in the original payment
            if (!string.IsNullOrWhiteSpace(payment.Type))
            {
                return payment;
            }

            var paymentType = InterfaceProvider
                .Provide<IPaymentGuesser>()
                .GuessType(config, payment);

            // Stores the guessed enum by its name, which later steps turn back into PaymentType.
            return payment.WithType(paymentType.ToString());
        }
    }
}
