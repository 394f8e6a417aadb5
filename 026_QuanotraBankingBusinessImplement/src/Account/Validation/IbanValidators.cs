/*
 * Checks an IBAN account by merging five reports into one. They cover: the account party as a
 * domestic debtor; the completeness of accounting settings when reconciliation is on; the
 * existence and currency of the assets setting; whether the import path exists; and whether
 * transmission services are complete. The three accounting-plan checks reuse
 * CommonValidators.Validate, each with its own predicate and warning code. Only plans whose
 * template is found and not obsolete are judged. The party and plan checks are skipped through ?.
 * when those members are null.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Payment.Validation;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Storage.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Account.Validation
{
    internal static class IbanValidators
    {
        public static IValidationReport Validate
        (
            this IIbanAccount ibanAccount,
            IUserConfig config,
            IEnumerable<IAccountingPlanTemplate> templates,
            IEnumerable<IBankingService> services,
            IEnumerable<ITransmissionContract> contracts,
            bool reconciliationEnabled,
            DateTime startingDate
        )
        {
            var name = InterfaceProvider
                .Provide<IValidationReportFieldNameFactory>()
                .Create("Account");

            var factory = InterfaceProvider
                .Provide<IValidationReportFactory>();

            return factory.Create
            (
                ibanAccount.Party?.ValidateDebtor(config, name),
                ibanAccount.AccountingPlans?.ValidateOnReconciliation(config, reconciliationEnabled, templates, startingDate, name.Add(nameof(IBankAccount.AccountingPlans))),
                ibanAccount.AccountingPlans?.ValidateAssets(config, templates, ibanAccount?.Currency, name.Add(nameof(IBankAccount.AccountingPlans))),
                ibanAccount.ImportPath.CheckShouldExist(name.Add("Paths").Add(nameof(IIbanAccount.ImportPath))),
                ibanAccount.ValidateTransmission(config, services, contracts, name)
            );
        }

        private static IValidationReport ValidateDebtor
        (
            this IParty debtor,
            IUserConfig config,
            IValidationReportFieldName name
        )
        {
            // The party is always validated as the debtor of a Domestic payment, whatever the
            // account's currency.
            var validationConfig = new ValidationConfig
            (
                userConfig: config,
                paymentType: PaymentType.Domestic
            );

            return debtor.ValidateAsDebtor(validationConfig, name);
        }

        private static IValidationReport ValidateTransmission
        (
            this IIbanAccount account,
            IUserConfig config,
            IEnumerable<IBankingService> services,
            IEnumerable<ITransmissionContract> contracts,
            IValidationReportFieldName name
        )
        {
            // The warning needs three things: services is non-null, at least one contract exists,
            // and at least one of the five service types is missing. For example, contracts are
            // present and services cover uploads and four download types but not DownloadBvrs, so
            // a warning is issued. With null services or no contracts, the result is empty.
            if (services != null
                && contracts?.Any() == true
                && (!services.Any(service => service.Service == ServiceType.UploadPaymentOrders)
                    || !services.Any(service => service.Service == ServiceType.DownloadStatusReports)
                    || !services.Any(service => service.Service == ServiceType.DownloadNotifications)
                    || !services.Any(service => service.Service == ServiceType.DownloadStatements)
                    || !services.Any(service => service.Service == ServiceType.DownloadBvrs))
            )
            {
                // Missing services are not listed one by one. There is a single warning under
                // "Transmission".
                return name
                    .Add("Transmission")
                    .WithWarning(ValidationWarningCodes.IncompleteIbanTransmissionSettings);
            }
            return name.Empty();
        }

        private static IValidationReport ValidateOnReconciliation
        (
            this IEnumerable<IAccountingPlan> plans,
            IUserConfig config,
            bool reconciliationEnabled,
            IEnumerable<IAccountingPlanTemplate> templates,
            DateTime startingDate,
            IValidationReportFieldName name
        )
        {
            // With reconciliation disabled, the plans are not inspected and the report is empty.
            return reconciliationEnabled
                ? plans.Validate
                (
                    templates,
                    (template, plan) =>
                    {
                        var ibanPlan = plan as IIbanAccountingPlan;

                        // A plan passes if its template ended before startingDate, or if Assets,
                        // TransitIssuedDebits, TransitUnknownCredits and TransitUnknownDebits are
                        // all complete. Any single incomplete setting fails it.
                        return template.EndDate.CompareTo(startingDate) < 0
                            || !(ibanPlan.Assets.IsIncomplete()
                                || ibanPlan.TransitIssuedDebits.IsIncomplete()
                                || ibanPlan.TransitUnknownCredits.IsIncomplete()
                                || ibanPlan.TransitUnknownDebits.IsIncomplete());
                    },
                    ValidationWarningCodes.IncompleteIbanAccountingSettings,
                    name
                )
                : name.Empty();
        }

        private static IValidationReport ValidateAssets
        (
            this IEnumerable<IAccountingPlan> plans,
            IUserConfig config,
            IEnumerable<IAccountingPlanTemplate> templates,
            string ibanAccountCurrency,
            IValidationReportFieldName name
        )
        {
            // The existence and currency reports are merged under the same name, so one plan can
            // produce both warnings.
            return InterfaceProvider
                .Provide<IValidationReportFactory>()
                .Create
                (
                    plans.ValidateAssetsExistance(config, templates, name),
                    plans.ValidateAssetsCurrency(config, templates, ibanAccountCurrency, name)
                );
        }

        private static IValidationReport ValidateAssetsExistance
        (
            this IEnumerable<IAccountingPlan> plans,
            IUserConfig config,
            IEnumerable<IAccountingPlanTemplate> templates,
            IValidationReportFieldName name
        )
        {
            return plans.Validate
            (
                templates,
                (template, plan) =>
                {
                    var ibanPlan = plan as IIbanAccountingPlan;

                    // Templates whose EndDate year is before 2019 are exempt. For example, EndDate
                    // 2018-12-31 gives year 2018, so the plan passes whatever its Assets setting
                    // holds.
                    return template.EndDate.Year < 2019
                        || !ibanPlan.Assets.IsIncomplete();
                },
                ValidationWarningCodes.MissingIbanAssetsSettings,
                name
            );
        }

        private static IValidationReport ValidateAssetsCurrency
        (
            this IEnumerable<IAccountingPlan> plans,
            IUserConfig config,
            IEnumerable<IAccountingPlanTemplate> templates,
            string ibanAccountCurrency,
            IValidationReportFieldName name
        )
        {
            return plans.Validate
            (
                templates,
                (template, plan) =>
                {
                    var iPlan = plan as IIbanAccountingPlan;

                    // The assets account number is looked up among the template's accounts.
                    // SingleOrDefault throws if two accounts share that number.
                    var account = template
                        .Accounts
                        .SingleOrDefault(account => account.Number == iPlan.Assets.AccountNumber);

                    // A mismatch is raised only when the account exists in the template, has a
                    // non-blank currency, and that currency differs from the IBAN account's. The
                    // comparison is ordinal and case-sensitive. For example, "EUR" against "CHF"
                    // raises CurrencyMissmatchIbanAssetsSettings, while a blank currency passes.
                    return template.EndDate.Year < 2019
                        || account == null
                        || string.IsNullOrWhiteSpace(account.Currency)
                        || account.Currency == ibanAccountCurrency;
                },
                ValidationWarningCodes.CurrencyMissmatchIbanAssetsSettings,
                name
            );
        }
    }
}
