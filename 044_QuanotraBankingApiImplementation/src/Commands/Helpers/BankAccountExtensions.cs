/*
 * Extension methods that build or refresh bank account data: they compute validation results,
 * create default or template-based accounting plans, merge plans with a changed template set, fill
 * payment generation options from legacy configuration, and canonicalize account and bank
 * identifiers. Each method returns what the account's With... methods produce instead of assigning
 * to its input. Shared services come from InterfaceProvider, and engine data comes from the
 * ProcessingContext provider when a caller passes none. Validate accepts preloaded templates,
 * services, contracts and settings, so a caller validating many accounts can load them once and
 * pass them to each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Account.Validation;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using IBankAccount = Quanotra.Banking.Model.Account.IBankAccount;
using IOrderGenerationOptions = Quanotra.Banking.Model.Payment.IOrderGenerationOptions;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal static class BankAccountExtensions
    {
        /// <summary>
        /// Gathers the validator's inputs, loading from the context any argument left null, and
        /// returns the account with the computed validation attached.
        /// </summary>
        public static IBankAccount Validate(this IBankAccount account,
            ProcessingContext context,
            IEnumerable<IAccountingPlanTemplate> templates = null,
            IEnumerable<IBankingService> services = null,
            IEnumerable<ITransmissionContract> contracts = null,
            string reconciliationEnabled = null,
            string startingDate = null)
        {
            var templates2 = templates
                ?? context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);
            // A passed services collection is filtered here to this account's Identification,
            // while the engine call fetches only this account's services in the first place.
            var services2 = services == null
                ? context.Provider.Get<IBankingServiceEngine>().GetServicesFromBankAccount(context.Config, account.Identification)
                : services.Where(service => service.BankAccountId == account.Identification).ToList();
            // Contracts apply only to the account's bank: with no BankId the validator receives
            // null instead of a list, and a passed or loaded list is narrowed to contracts with
            // the same BankId.
            var contracts2 = account.BankId.HasValue
                ? (contracts
                    ?? context.Provider.Get<ITransmissionContractEngine>().GetAllContracts(context.Config))
                .Where(contract => contract.BankId == account.BankId.Value).ToList()
                : null;
            var reconciliationEnabled2 = reconciliationEnabled
                ?? context.Settings.Get("Reconciliation.Enabled", false);
            var startingDate2 = startingDate
                ?? context.Settings.Get("Reconciliation.StartingDate", false);

            var validator = InterfaceProvider.Provide<IBankAccountValidator>();

            // The comparison ignores case, so "True" or "TRUE" enables reconciliation, while null,
            // blank or any other text such as "yes" leaves it disabled.
            var isReconciliationEnabled
                = !String.IsNullOrWhiteSpace(reconciliationEnabled2)
                    && reconciliationEnabled2.ToLowerInvariant() == "true";
            // A missing or blank starting date is passed as DateTime.MinValue instead of being
            // parsed.
            var startDate
                = String.IsNullOrWhiteSpace(startingDate2) ? DateTime.MinValue : startingDate2.AsDate();


            // The result of WithValidation is cast back to IBankAccount, so the object it returns
            // must implement that interface.
            return (IBankAccount)account.WithValidation(
                validator.Validate(context.Config, account, templates2, services2, contracts2,
                    isReconciliationEnabled, startDate));
        }

        // ReSharper disable once MemberCanBeInternal
        public static IBankAccount WithNewDefaultAccountingPlan(
            this IBankAccount account)
        {
            // Builds a fresh plan of the account's type, seeded from its current default plan, and
            // sets it as the new default.
            return account.WithDefaultAccountingPlan(
                NewAccountingPlan(account.Type, account.DefaultAccountingPlan));
        }
        
        // ReSharper disable once MemberCanBeInternal
        public static IBankAccount WithAccountingPlansFromTemplates(
            this IBankAccount account,
            IUserConfig config,
            IEngineProvider provider)
        {
            // The account's plans are replaced with one copy of its default plan per template,
            // each tagged with that template's Identification; with no templates the account gets
            // an empty plan list.
            var templates = provider.Get<IAccountingPlanTemplateEngine>()
                .GetAllAccountingPlanTemplates(config);

            return account.WithAccountingPlans(
                templates.Select(template => account.DefaultAccountingPlan
                        .WithTemplateIdentification(template.Identification)).ToList());
        }

        /// <summary>
        /// Rebuilds the plan list as one plan per template, in template order, keeping existing
        /// plans whose migrated template ID matches and copying the newest matched plan for
        /// templates without one. Example: plans tagged A and B, migration A to A1, templates A1,
        /// B, C; A1 gets the old A plan retagged A1, B keeps its plan, and C gets a copy of
        /// whichever of those two belongs to the non-obsolete template with the latest EndDate.
        /// </summary>
        public static IEnumerable<IAccountingPlan> Update(this IEnumerable<IAccountingPlan> plans,
            IEnumerable<IAccountingPlanTemplate> templates,
            IAccountingPlan defaultAccountingPlan,
            IEnumerable<Tuple<string, IAccountingPlanTemplate>> templateMigrations)
        {
            var factory = InterfaceProvider.Provide<IAccountingPlanFactory>();

            // No plans in the first place, so we need to create them all
            if (plans == null || !plans.Any() || !templates.Any())
            {
                // This branch is also reached when templates is empty; the result is then an empty
                // list and existing plans are dropped.
                return templates.Select(template =>
                    defaultAccountingPlan.WithTemplateIdentification(template.Identification)).ToList();
            }

            // Find the newest template that corresponds to an existing plan
            var newestTemplateWithPlan = templates
                .Where(template => plans.Any(plan => plan.TemplateIdentification.GetMigratedId(templateMigrations) == template.Identification))
                .Where(template => !template.Obsolete.ToValue())
                .OrderByDescending(template => template.EndDate)
                .FirstOrDefault();

            // If every matched template is obsolete, obsolete ones are considered as well, still
            // preferring the latest EndDate.
            if (newestTemplateWithPlan == null)
            {
                newestTemplateWithPlan = templates
                .Where(template => plans.Any(plan => plan.TemplateIdentification.GetMigratedId(templateMigrations) == template.Identification))
                .OrderByDescending(template => template.EndDate)
                .FirstOrDefault();

                // No template matches any of the existing plans
                if (newestTemplateWithPlan == null)
                {
                    // No plan maps to any template, so each template receives a copy of the first
                    // existing plan.
                    return templates.Select(template =>
                        plans.First().WithTemplateIdentification(template.Identification)).ToList();
                }
            }
                

            // This First cannot throw, because newestTemplateWithPlan was chosen for having a plan
            // whose migrated ID equals its Identification.
            var newestPlan = plans.First(plan => plan.TemplateIdentification.GetMigratedId(templateMigrations) == newestTemplateWithPlan.Identification);


           

            // For each template, search for a corresponding plan
            return templates.Select(template =>
            {
                // Matching goes through the migration list, so a plan still tagged with an old ID
                // is found under its replacement template's ID.
                var plan = plans.FirstOrDefault(p => p.TemplateIdentification.GetMigratedId(templateMigrations) == template.Identification);

                // The plan has been found, simply change the template ID
                if (plan != null)
                {
                    // The migrated ID equals template.Identification here, so the kept plan ends
                    // up tagged with the current template.
                    return plan.WithTemplateIdentification(plan.TemplateIdentification.GetMigratedId(templateMigrations));
                }

                // A template with no plan of its own inherits the newest plan's settings under its
                // own ID.
                return newestPlan.WithTemplateIdentification(template.Identification);
            }).ToList();
        }

        // Make sure to use this method for legacy IBAN accounts..
        // ReSharper disable once MemberCanBeInternal
        public static IIbanAccount WithCustomGenerationOptions(this IIbanAccount ibanAccount, ProcessingContext context, bool isSalary)
        {
            var paymentGenerator = InterfaceProvider.Provide<IPaymentGenerator>();
            var optionsFactory = InterfaceProvider.Provide<IOrderGenerationOptionsFactory>();
            var legacyOptions = paymentGenerator.GetCustomOptionsFromLegacyConfig(context.Config, ibanAccount.Party, isSalary);

            // Each field prefers the legacy value and falls back to the account's current option
            // when that is null, or to null when the account has no options. ExportPath,
            // ExecutionStatusStrategy and ExpressExecution come only from the account, and
            // LoadedFromLegacyConfig only from the legacy options.
            return ibanAccount.WithGenerationOptions(optionsFactory.Create(
                legacyOptions.IsSalary ?? ibanAccount.GenerationOptions?.IsSalary,
                legacyOptions.BatchBooking ?? ibanAccount.GenerationOptions?.BatchBooking,
                legacyOptions.AdviceMode ?? ibanAccount.GenerationOptions?.AdviceMode,
                legacyOptions.IsoSpecifications ?? ibanAccount.GenerationOptions?.IsoSpecifications,
                legacyOptions.ChargeBearer.EnsureNull() ?? ibanAccount.GenerationOptions?.ChargeBearer.EnsureNull(),
                ibanAccount.GenerationOptions?.ExportPath,
                ibanAccount.GenerationOptions?.ExecutionStatusStrategy,
                ibanAccount.GenerationOptions?.ExpressExecution,
                legacyOptions.LoadedFromLegacyConfig
                ));
        }

        public static IBankAccount WithCanonicalization(this IBankAccount account)
        {
            // Only Iban and Bvr accounts are handled; any other type reaches the exception at the
            // end.
            if (account.Type == BankAccountType.Iban)
            {
                var iban = (IIbanAccount)account;
                var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();

                return iban.WithIban(ibanUtils.Canonicalize(iban.Iban));
            }


            if (account.Type == BankAccountType.Bvr)
            {
                var bvr = (IBvrAccount)account;
                var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();
                var postAccUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils();

                // BvrNumber is canonicalized with the postal account utilities and QrIban with the
                // IBAN utilities, and both results are applied to the returned account.
                return bvr.WithBvrNumber(postAccUtils.Canonicalize(bvr.BvrNumber)).WithQrIban(ibanUtils.Canonicalize(bvr.QrIban));
            }

            throw new Exception($"Unsupported bank account type {account.Type}");
        }

        /// <summary>
        /// Canonicalizes a Financial institution
        /// Returns null if the financial institution is null
        /// </summary>
        /// <param name="bank"></param>
        /// <returns></returns>
        public static IFinancialInstitution WithCanonicalization(this IFinancialInstitution bank)
        {
            // Both utilities are created before the null check, so a null bank still goes through
            // the provider before null is returned.
            var bicUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateBicUtils();
            var bankCodeUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateBankCodeUtils();

            // The null-conditional chain yields null for a null bank; otherwise BIC and bank code
            // are canonicalized one after the other.
            return bank?
                .WithBic(bicUtils.Canonicalize(bank?.Bic))?
                .WithBankCode(bankCodeUtils.Canonicalize(bank?.BankCode));
        }

        /// <summary>
        /// Creates a plan for the given account type, copying each setting from currPlan when it is
        /// a plan of the matching kind and otherwise using a newly created default setting;
        /// currPlan may be null, which gives a plan made only of defaults and a null template ID.
        /// </summary>
        private static IAccountingPlan NewAccountingPlan(
            BankAccountType accountType,
            IAccountingPlan currPlan)
        {
            var accountingPlanFactory = InterfaceProvider.Provide<IAccountingPlanFactory>();
            var accountingSettingsFactory = InterfaceProvider.Provide<IAccountingSettingsFactory>();

            if (accountType == BankAccountType.Iban)
            {
                var ibanAccountingPlan = currPlan as IIbanAccountingPlan;

                return accountingPlanFactory.CreateIban(
                    currPlan?.TemplateIdentification,
                    ibanAccountingPlan?.Assets ?? accountingSettingsFactory.CreateAssets(""),
                    ibanAccountingPlan?.Cash ?? accountingSettingsFactory.CreateCash("", false, false, "", ""),
                    ibanAccountingPlan?.TransitUnknownDebits ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.TransitUnknownCredits ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.TransitIssuedDebits ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.TransitIssuedSalaryDebits ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.Charges ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.PositiveInterests ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.NegativeInterests ?? accountingSettingsFactory.CreateDefault("", false, ""),
                    ibanAccountingPlan?.Rules ?? new List<ITransactionRule>());
            }

            // Every type other than Iban, including any unexpected type, is built through
            // CreateBvr.
            var bvrAccountingPlan = currPlan as IBvrAccountingPlan;

            return accountingPlanFactory.CreateBvr(
                currPlan?.TemplateIdentification,
                bvrAccountingPlan?.TransitIssuedCredits ?? accountingSettingsFactory.CreateDefault("", true, ""));
        }

        /// <summary>
        /// Maps an ID through the migration list: it returns the Identification of the replacement
        /// template whose migration Item1 equals the ID, or the ID unchanged. SingleOrDefault
        /// throws InvalidOperationException if two migrations share the same Item1.
        /// </summary>
        private static string GetMigratedId(this string identification,
            IEnumerable<Tuple<string, IAccountingPlanTemplate>> templateMigrations)
        {
            return templateMigrations.SingleOrDefault(migration => migration.Item1 == identification)?.Item2?.Identification ?? identification;
        }

        /// <summary>
        /// Returns the leading run of digits after removing spaces and lowercasing; for example,
        /// "12 34-5" becomes "1234-5" and yields "1234". Input that does not start with a digit
        /// yields an empty string, and null input throws on Replace.
        /// </summary>
        private static string Extract(this string accountNumber)
        {
            var x = new System.Text.RegularExpressions.Regex("^([0-9]+)[^0-9]?.*$");
            var m = x.Match(accountNumber.Replace(" ", "").ToLower());
            return m.Success ? m.Groups[1].Value : "";
        }


    }
}
