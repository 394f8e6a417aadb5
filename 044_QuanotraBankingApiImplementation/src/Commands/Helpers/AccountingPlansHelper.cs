/*
 * Brings the stored accounting-plan templates in line with the templates parsed from plan files
 * linked to the current mandate or configuration file, then updates every bank account's plans to
 * match. UpdateAccountingPlanTemplates gets new templates through RetrieveAccountingPlanTemplates,
 * which collects file paths, loads each file under a guid-prefixed name and parses the loaded
 * files. It then deletes overlapping stored templates and stops if the new set conflicts with
 * itself. Otherwise it sorts each template into create, migrate, modify or mark-obsolete lists for
 * the template engine. File-loading warnings are captured on the way, so plans whose files could
 * not be read are never marked obsolete. The public GetCurrentPlan, GetFirstFallbackPlan and
 * GetMatchingTemplate methods choose a plan or template by date range, and one shared instance is
 * reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.AccountingPlan;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.File;
using Exception = System.Exception;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class AccountingPlansHelper
    {
        /// <summary>
        /// Backing field for Instance; stays null until the first access creates the shared helper.
        /// </summary>
        private static AccountingPlansHelper instance;

        /// <summary>
        /// Private so that the only instance is the one handed out by Instance.
        /// </summary>
        private AccountingPlansHelper()
        {
        }

        /// <summary>
        /// Order matters here: stored templates are repaired first, and accounts are refreshed if
        /// that repair deleted anything, so stored overlaps get resolved even if the new set is
        /// then rejected. Engine calls run in create, migrate, update, mark-obsolete order. Account
        /// plans, statements and pending payments are reworked again only when at least one of
        /// those lists is non-empty.
        /// </summary>
        public void UpdateAccountingPlanTemplates(ProcessingContext context)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var unretrievableAccountingPlans = new List<string>();
            // The setting is read as a raw string. Only a case-insensitive "true" turns
            // reconciliation on, and the raw string itself is also passed to UpdateAccountsPlans.
            var enabledSetting = context.Settings.Get("Reconciliation.Enabled", false);
            var reconciliationEnabled = !string.IsNullOrWhiteSpace(enabledSetting) && enabledSetting.ToLowerInvariant() == "true";

            var accountingPlanTemplateEngine = context.Provider.Get<IAccountingPlanTemplateEngine>();
            // The wrapped context intercepts warnings raised while files are loaded and turns
            // missing or ignored files into bare file names. Other codes are only logged, so they
            // never block the update.
            var newTemplates = RetrieveAccountingPlanTemplates(context.WithDispatchWarningAction((code, message) =>
            {
                if (code == WarningCode.FileNotFound)
                {
                    // For FileNotFound the message is the file path itself, as CreateFile
                    // dispatches it. For example "/books/plan2024.crp" is stored as "plan2024".
                    unretrievableAccountingPlans.Add(fileSystem.GetFileNameWithoutExtension(message));
                }
                else if (code == WarningCode.FileIgnored)
                {
                    // For FileIgnored the text after the first '-' is taken as the path. If the
                    // message has no '-', IndexOf gives -1, the start index becomes 0 and the
                    // whole message is used.
                    unretrievableAccountingPlans.Add(fileSystem.GetFileNameWithoutExtension(message.Substring(message.IndexOf('-') + 1)));
                }
                else
                {
                    context.Logger.WriteLine(context.Config, "Ignoring code {0}, message \"{1}\" when retrieving new templates", code, message);
                }
            }));
            // Read after retrieval so the comparison below sees the stored state as it is now.
            var currentTemplates = accountingPlanTemplateEngine.GetAllAccountingPlanTemplates(context.Config);

            // A false result means overlapping stored templates were deleted. The list is then
            // reloaded so deleted ids do not take part in the comparison, and accounts are
            // re-adjusted with no migrations before statements are recomputed.
            if (!EnsureCurrentConsistentTemplates(context, currentTemplates))
            {
                context.Logger.WriteLine(context.Config, "Current templates are not cosistent");
                currentTemplates = accountingPlanTemplateEngine.GetAllAccountingPlanTemplates(context.Config);
                UpdateAccountsPlans(context, new List<Tuple<string, IAccountingPlanTemplate>>(), enabledSetting);
                ReconciliationHelper.Instance.UpdateStatements(context, null, null);
            }

            // This also fails when retrieval returned null (no path list or an access error), so
            // an unreadable plan list aborts the run before anything is marked obsolete.
            if (!AreNewTemplatesConsistent(context, newTemplates))
            {
                context.Logger.WriteLine(context.Config, "New templates are not cosistent, aborting accounting plans update");
                return;
            }

            // Validation only raises warnings; the same templates come back, so nothing is dropped
            // here.
            newTemplates = ValidateNewTemplates(context, newTemplates, reconciliationEnabled);

            var hasTemplateChanged = false;
            var newTemplatesToCreate = new List<IAccountingPlanTemplate>();
            var migratingTemplates = new List<Tuple<string, IAccountingPlanTemplate>>();
            var modifiedTemplates = new List<IAccountingPlanTemplate>();
            var removedTemplates = new List<IAccountingPlanTemplate>();

            foreach (var newTemplate in newTemplates)
            {
                // SingleOrDefault throws if two stored templates share this identification, so ids
                // are expected to be unique in storage.
                var currTemplate = currentTemplates.SingleOrDefault(currTemplate => currTemplate.Identification == newTemplate.Identification);

                if (currTemplate == null)
                {
                    // With no id match, a stored template with exactly the same start and end is
                    // treated as the same period under a new id. For example, stored "A" and new
                    // "B" both spanning one calendar year become the migration pair ("A", B)
                    // instead of a new creation.
                    var overlappingDatesTemplate = currentTemplates.SingleOrDefault(currTemplate => currTemplate.StartDate.CompareTo(newTemplate.StartDate) == 0 && currTemplate.EndDate.CompareTo(newTemplate.EndDate) == 0);

                    if (overlappingDatesTemplate != null)
                    {
                        context.Logger.WriteLine(context.Config, "Template has to be migrated from id {0} to id {1}", overlappingDatesTemplate.Identification, newTemplate.Identification);
                        migratingTemplates.Add(new Tuple<string, IAccountingPlanTemplate>(overlappingDatesTemplate.Identification, newTemplate));
                    }
                    else
                    {
                        context.Logger.WriteLine(context.Config, "Template with id {0} is new", newTemplate.Identification);
                        newTemplatesToCreate.Add(newTemplate);
                    }

                    hasTemplateChanged = true;
                }
                else if (currTemplate.Obsolete.ToValue() || !currTemplate.AreEqual(newTemplate))
                {
                    // A stored template that was obsolete but is present again, or whose content
                    // differs according to AreEqual, is passed on as modified.
                    context.Logger.WriteLine(context.Config, "Template with id {0} has changed", newTemplate.Identification);
                    modifiedTemplates.Add(newTemplate);
                    hasTemplateChanged = true;
                }
            }

            // A stored template is marked obsolete only when all four hold: its file did not fail
            // to load, no new template has its id, it is not the source of a migration, and it is
            // not already obsolete. This keeps a temporarily unreadable plan file from retiring
            // its template.
            foreach (var currTemplate in currentTemplates)
            {
                if (!unretrievableAccountingPlans.Contains(fileSystem.GetFileNameWithoutExtension(currTemplate.FilePath)) 
                 && newTemplates.SingleOrDefault(newTemplate => newTemplate.Identification == currTemplate.Identification) == null
                 && !migratingTemplates.Any(migration => currTemplate.Identification == migration.Item1)
                 && !currTemplate.Obsolete.ToValue())
                {
                    // Collected now but only written by the engine call below, after every list
                    // has been built.
                    context.Logger.WriteLine(context.Config, "Template with id {0} has to be marked as obolete", currTemplate.Identification);
                    removedTemplates.Add(currTemplate);
                    hasTemplateChanged = true;
                }
            }

            // The obsolete warning lists the removed files' names joined by "/" and is raised only
            // when reconciliation is on. The templates are marked obsolete either way.
            if (reconciliationEnabled && removedTemplates.Any())
            {
                // ETII - ETLT - Obsolete template
                context.DispatchWarning(
                    WarningCode.AccountingPlansObsolete,
                    string.Join("/",
                        removedTemplates.Select(template => fileSystem.GetFileNameWithoutExtension(template.FilePath)).ToList()
                    )
                );
            }

            // Each engine call receives its list even when it is empty.
            accountingPlanTemplateEngine.CreateAccountingPlanTemplates(context.Config, newTemplatesToCreate);
            accountingPlanTemplateEngine.MigrateAccountingPlanTemplates(context.Config, migratingTemplates);
            accountingPlanTemplateEngine.UpdateAccountingPlanTemplates(context.Config, modifiedTemplates);
            accountingPlanTemplateEngine.MarkAccountingPlanTemplatesAsObsolete(context.Config, removedTemplates);

            if (hasTemplateChanged)
            {
                // The migration pairs are passed along so account plans can follow templates whose
                // id changed. Statements and pending payments are then recomputed against the new
                // plans.
                Instance.UpdateAccountsPlans(context, migratingTemplates, enabledSetting);
                ReconciliationHelper.Instance.UpdateStatements(context, null, null);
                context.Provider.Get<IPaymentEngine>().GetPendingPayments(context.Config).CompleteAndValidate(context);
            }
        }

        /// <summary>
        /// Compares every pair of non-obsolete stored templates. For each conflicting pair, the
        /// template later in list order is deleted and the earlier one kept. A deleted template is
        /// skipped on both sides afterwards, so it cannot cause more deletions. Returns false if
        /// anything was deleted.
        /// </summary>
        private bool EnsureCurrentConsistentTemplates(ProcessingContext context, IEnumerable<IAccountingPlanTemplate> currentTemplates)
        {
            var isConsistent = true;
            var deletedTemplates = new List<string>();
            var accountingPlanTemplateEngine = context.Provider.Get<IAccountingPlanTemplateEngine>();
            var orderedTemplates = currentTemplates.Where(template => !template.Obsolete.ToValue()).ToList();

            // orderedTemplates is a materialised list, so Count and ElementAt here are plain index
            // lookups.
            for (var ix = 0; ix < orderedTemplates.Count(); ix++)
            {
                var template = orderedTemplates.ElementAt(ix);

                if (deletedTemplates.Contains(template.Identification))
                {
                    continue;
                }

                for (var jx = 0; jx < orderedTemplates.Count(); jx++)
                {
                    // Only pairs with jx > ix are examined, so each unordered pair is checked
                    // exactly once and a template is never compared with itself.
                    if (ix >= jx)
                    {
                        continue;
                    }

                    var currTemplate = orderedTemplates.ElementAt(jx);

                    if (deletedTemplates.Contains(currTemplate.Identification))
                    {
                        continue;
                    }

                    // A pair conflicts when the two templates share a start or an end, when one's
                    // start equals the other's end (touching boundaries count), or when one starts
                    // before the other and ends after that other's start. For example, A
                    // 2022-01-01..2022-12-31 and B 2022-06-01..2023-05-31 conflict through the
                    // fifth test, so B is deleted.
                    if (template.StartDate.CompareTo(currTemplate.StartDate) == 0
                        || template.EndDate.CompareTo(currTemplate.EndDate) == 0
                        || template.StartDate.CompareTo(currTemplate.EndDate) == 0
                        || template.EndDate.CompareTo(currTemplate.StartDate) == 0
                        || template.StartDate.CompareTo(currTemplate.StartDate) < 0 && template.EndDate.CompareTo(currTemplate.StartDate) > 0
                        || currTemplate.StartDate.CompareTo(template.StartDate) < 0 && currTemplate.EndDate.CompareTo(template.StartDate) > 0)
                    {
                        deletedTemplates.Add(currTemplate.Identification);
                        isConsistent = false;
                    }
                }
            }

            // Deletion is requested even for an empty list; Distinct keeps an id from being passed
            // twice.
            accountingPlanTemplateEngine.DeleteAccountingPlanTemplates(context.Config, deletedTemplates.Distinct());

            return isConsistent;
        }

        /// <summary>
        /// Uses the same pair rules as the stored-template check but deletes nothing. Every
        /// duplicate-id group and every conflicting pair raises its own warning, so all problems
        /// are reported in one pass before the update is refused.
        /// </summary>
        private bool AreNewTemplatesConsistent(ProcessingContext context, IEnumerable<IAccountingPlanTemplate> newTemplates)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var isConsistent = true;

            if (newTemplates == null)
            {
                // A null sequence comes from RetrieveAccountingPlanTemplates when no path list was
                // available.
                return false;
            }

            foreach (var templatesWithSameId in newTemplates.GroupBy(template => template.Identification))
            {
                // Any id shared by more than one file is a conflict. The warning names all of
                // those files, for example "plan2023/plan2023-copy".
                if (templatesWithSameId.Count() > 1)
                {
                    // ETCI - ETCC - Identique CI
                    context.DispatchWarning(
                        WarningCode.AccountingPlansSameTemplateId,
                        string.Join("/",
                            templatesWithSameId.Select(template => fileSystem.GetFileNameWithoutExtension(template.FilePath)).ToList()
                        )
                    );
                    isConsistent = false;
                }
            }

            // Count and ElementAt run on whatever sequence the parser returned, with the same jx >
            // ix rule so each pair is checked once.
            for (var ix = 0; ix < newTemplates.Count(); ix++)
            {
                var template = newTemplates.ElementAt(ix);

                for (var jx = 0; jx < newTemplates.Count(); jx++)
                {
                    if (ix >= jx)
                    {
                        continue;
                    }

                    var currTemplate = newTemplates.ElementAt(jx);

                    if (template.StartDate.CompareTo(currTemplate.StartDate) == 0
                        || template.EndDate.CompareTo(currTemplate.EndDate) == 0
                        || template.StartDate.CompareTo(currTemplate.EndDate) == 0
                        || template.EndDate.CompareTo(currTemplate.StartDate) == 0
                        || template.StartDate.CompareTo(currTemplate.StartDate) < 0 && template.EndDate.CompareTo(currTemplate.StartDate) > 0
                        || currTemplate.StartDate.CompareTo(template.StartDate) < 0 && currTemplate.EndDate.CompareTo(template.StartDate) > 0)
                    {
                        // ETCI - ETCC - Dates conflict CI

                        context.DispatchWarning(WarningCode.AccountingPlansOverlappingPeriods, string.Join("/", fileSystem.GetFileNameWithoutExtension(template.FilePath), fileSystem.GetFileNameWithoutExtension(currTemplate.FilePath)));
                        // The warning names both files as "first/second", and checking carries on
                        // so later conflicts are reported too.
                        isConsistent = false;
                    }
                }
            }

            return isConsistent;
        }

        /// <summary>
        /// When reconciliation is on, templates that end in 2019 or later but have a blank currency
        /// are reported together in one warning joined by "/". The input is returned unchanged
        /// whether reconciliation is on or off.
        /// </summary>
        private IEnumerable<IAccountingPlanTemplate> ValidateNewTemplates(ProcessingContext context, IEnumerable<IAccountingPlanTemplate> newTemplates, bool reconciliationEnabled)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            if (reconciliationEnabled)
            {
                // Validation C7: Ensure that templates end after 01.01.2019 are for specific currencies
                var miscodedTemplates = newTemplates.Where(template => template.EndDate.Year >= 2019 && string.IsNullOrWhiteSpace(template.Currency)).Select(template => fileSystem.GetFileNameWithoutExtension(template.FilePath)).ToList();

                if (miscodedTemplates.Any())
                {
                    // ETII - ETLT - Ecart MDP non spécifique
                    context.DispatchWarning(WarningCode.AccountingPlansUndefinedCurrency, string.Join("/", miscodedTemplates.ToArray()));
                }
            }

            return newTemplates;
        }

        /// <summary>
        /// Loads accounts, services, contracts and the current templates once. For each account, it
        /// adjusts the plan list against the templates and migrations, validates a copy that
        /// carries the adjusted plans, then rewrites the account. All other stored fields are
        /// passed back unchanged, so only the plans and the validation result change.
        /// reconciliationEnabled is the raw setting string, not a parsed flag.
        /// </summary>
        private void UpdateAccountsPlans(ProcessingContext context, IEnumerable<Tuple<string, IAccountingPlanTemplate>> templateMigrations, string reconciliationEnabled)
        {
            var accountEngine = context.Provider.Get<IBankAccountEngine>();
            var accounts = accountEngine.GetAllAccounts(context.Config);
            var services = context.Provider.Get<IBankingServiceEngine>().GetAllServices(context.Config);
            var contracts = context.Provider.Get<ITransmissionContractEngine>().GetAllContracts(context.Config);
            var templates = context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);
            var reconciliationStartingDate = context.Settings.Get("Reconciliation.StartingDate", false);

            // With no accounts there is nothing to adjust, so the method returns before logging.
            if (!accounts.Any())
            {
                return;
            }

            context.Logger.WriteLine(context.Config, "Api::AccountingPlansHelper - Updating accounting plans");

            foreach (var account in accounts)
            {
                // Every account whose type is not Iban goes down the Bvr branch.
                if (account.Type == BankAccountType.Iban)
                {
                    var ibanAccount = account as IIbanAccount;
                    // The null-conditional operator lets an account with no plan list pass null
                    // into Update instead of throwing here.
                    var adjustedPlans = (ibanAccount.AccountingPlans?.Select(plan => plan as IIbanAccountingPlan).ToList()).Update(templates, ibanAccount.DefaultAccountingPlan as IIbanAccountingPlan, templateMigrations);
                    // Validation runs on a copy that already holds the adjusted plans, so the
                    // stored validation matches what is written below.
                    var validatedAccount = ibanAccount.WithAccountingPlans(adjustedPlans).Validate(context, templates, services, contracts, reconciliationEnabled, reconciliationStartingDate);

                    // The account is rewritten with every existing field plus the adjusted plans
                    // and the fresh validation result.
                    accountEngine.ModifyIbanAccount(
                        context.Config,
                        ibanAccount.Identification,
                        ibanAccount.Title, ibanAccount.Description,
                        ibanAccount.BankBranch,
                        ibanAccount.Currency,
                        ibanAccount.Party, ibanAccount.OwnerName, ibanAccount.OwnerAddress,
                        ibanAccount.ImportPath,
                        ibanAccount.GenerationOptions,
                        ibanAccount.AccountingOptions,
                        adjustedPlans.Select(plan => plan as IIbanAccountingPlan),
                        ibanAccount.DefaultAccountingPlan as IIbanAccountingPlan, ibanAccount.EBankingUrl, ibanAccount.DownloadsPath, validatedAccount.Validation
                    );
                }
                else
                {
                    var bvrAccount = account as IBvrAccount;
                    var adjustedPlans = (bvrAccount.AccountingPlans?.Select(plan => plan as IBvrAccountingPlan).ToList()).Update(templates, bvrAccount.DefaultAccountingPlan as IBvrAccountingPlan, templateMigrations);
                    var validatedAccount = bvrAccount.WithAccountingPlans(adjustedPlans).Validate(context, templates, services, contracts, reconciliationEnabled, reconciliationStartingDate);
                    // Same rewrite for Bvr accounts, which carry a different set of fields from
                    // Iban accounts.
                    accountEngine.ModifyBvrAccount(
                        context.Config,
                        bvrAccount.Identification,
                        bvrAccount.Title, bvrAccount.Description,
                        bvrAccount.QrIban,
                        bvrAccount.BankBranch,
                        bvrAccount.CresusFilePrefix,
                        bvrAccount.ReferenceFormat,
                        bvrAccount.Party, bvrAccount.BeneficiaryName, bvrAccount.BeneficiaryAddress,
                        bvrAccount.ImportPath,
                        adjustedPlans.Select(plan => plan as IBvrAccountingPlan),
                        bvrAccount.DefaultAccountingPlan as IBvrAccountingPlan, validatedAccount.Validation
                    );
                }
            }
        }

        /// <summary>
        /// Returns the plan tied to the first non-obsolete template whose range contains the date,
        /// with both ends inclusive. Returns null when no template or plan exists, or when no
        /// template covers the date. If the covering template has no plan, the result is null even
        /// if a later template also covers the date. SingleOrDefault throws if two plans reference
        /// the same template.
        /// </summary>
        public IAccountingPlan GetCurrentPlan(DateTime? customDate, IEnumerable<IAccountingPlanTemplate> templates, IEnumerable<IAccountingPlan> plans)
        {
            if (!templates.Any() || plans == null || !plans.Any())
            {
                return null;
            }

            // Without a custom date, the local current time is used.
            var date = customDate ?? DateTime.Now;

            foreach (var template in templates)
            {
                if (template.Obsolete.ToValue())
                {
                    continue;
                }

                // Both ends are inclusive: a template spanning 2024-01-01..2024-12-31 matches a
                // date of 2024-12-31.
                if (template.StartDate.CompareTo(date) <= 0
                    && template.EndDate.CompareTo(date) >= 0)
                {
                    return plans.SingleOrDefault(plan => plan.TemplateIdentification == template.Identification);
                }
            }

            return null;
        }

        /// <summary>
        /// Like the overload above, but the default plan is returned when there are no templates or
        /// plans, or when every template is obsolete. If some templates are active but none covers
        /// the date, the result is null, not the default.
        /// </summary>
        public IAccountingPlan GetCurrentPlan(DateTime? customDate, IEnumerable<IAccountingPlanTemplate> templates, IAccountingPlan defaultPlan, IEnumerable<IAccountingPlan> plans)
        {
            if (!templates.Any() || plans == null || !plans.Any())
            {
                return defaultPlan;
            }

            var date = customDate ?? DateTime.Now;

            var nonObsoleteTemplates = templates.Where(template => !template.Obsolete.ToValue()).ToList();

            if (nonObsoleteTemplates.Any())
            {
                foreach (var template in nonObsoleteTemplates)
                {
                    if (template.StartDate.CompareTo(date) <= 0
                        && template.EndDate.CompareTo(date) >= 0)
                    {
                        return plans.SingleOrDefault(plan => plan.TemplateIdentification == template.Identification);
                    }
                }

                return null;
            }

            return defaultPlan;
        }

        /// <summary>
        /// First tries the plan of the single active template covering the date, keeping it only if
        /// matchingFunc accepts it. Otherwise it walks the remaining active templates with the
        /// latest EndDate first and returns the first plan matchingFunc accepts. The plan passed to
        /// matchingFunc is null when no plan references that template.
        /// </summary>
        public TPlan GetFirstFallbackPlan<TPlan>(DateTime? customDate, IEnumerable<IAccountingPlanTemplate> templates, IAccountingPlan defaultPlan, IEnumerable<IAccountingPlan> plans, Func<IAccountingPlanTemplate, TPlan, bool> matchingFunc) where TPlan : IAccountingPlan
        {
            if (!templates.Any() || plans == null || !plans.Any())
            {
                return (TPlan)defaultPlan;
            }

            var date = customDate ?? DateTime.Now;

            var nonObsoleteTemplates = templates.Where(template => !template.Obsolete.ToValue()).ToList();

            if (nonObsoleteTemplates.Any())
            {
                // SingleOrDefault throws if more than one active template covers the date, whereas
                // GetCurrentPlan simply takes the first.
                var dateMatchingTemplate = nonObsoleteTemplates.SingleOrDefault(template => template.StartDate.CompareTo(date) <= 0 && template.EndDate.CompareTo(date) >= 0);

                if (dateMatchingTemplate != null)
                {
                    var dateMatchingPlan = plans.SingleOrDefault(plan => plan.TemplateIdentification == dateMatchingTemplate.Identification);

                    if (matchingFunc(dateMatchingTemplate, (TPlan)dateMatchingPlan))
                    {
                        return (TPlan)dateMatchingPlan;
                    }
                }

                // Templates lying wholly before or after the date are tried by descending EndDate.
                // For a date of 2024-06-01, templates ending 2025-12-31, 2023-12-31 and 2022-12-31
                // are tried in that order, so a future template comes before past ones.
                foreach (var template in nonObsoleteTemplates.Where(template => template.StartDate.CompareTo(date) > 0 || template.EndDate.CompareTo(date) < 0).OrderByDescending(template => template.EndDate).ToList())
                {
                    var plan = plans.SingleOrDefault(plan => plan.TemplateIdentification == template.Identification);

                    if (matchingFunc(template, (TPlan)plan))
                    {
                        return (TPlan)plan;
                    }
                }

                // Every fallback was rejected, so the default value of TPlan is returned; it is
                // null for reference types.
                return default(TPlan);
            }

            return (TPlan)defaultPlan;
        }

        /// <summary>
        /// Prefers the first non-obsolete template covering the date. Failing that, it returns the
        /// first covering template of any status, so an obsolete template can come back. Returns
        /// null if no template covers the date at all.
        /// </summary>
        public IAccountingPlanTemplate GetMatchingTemplate(DateTime? customDate, IEnumerable<IAccountingPlanTemplate> templates)
        {
            var date = customDate ?? DateTime.Now;

            var matchingTemplate = templates.FirstOrDefault(template => !template.Obsolete.ToValue() && template.StartDate.CompareTo(date) <= 0 && template.EndDate.CompareTo(date) >= 0);

            if (matchingTemplate != null)
            {
                return matchingTemplate;
            }

            foreach (var template in templates)
            {
                if (template.StartDate.CompareTo(date) <= 0
                    && template.EndDate.CompareTo(date) >= 0)
                {
                    return template;
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the mandate for the configured issuer, collects plan file paths, loads each one
        /// and drops files that failed to load (returned as null), then parses what remains.
        /// Returns null when no path list could be built, which leads UpdateAccountingPlanTemplates
        /// to abort.
        /// </summary>
        private IEnumerable<IAccountingPlanTemplate> RetrieveAccountingPlanTemplates(ProcessingContext context)
        {
            var mandate = MandateHelper.Instance.LoadMandate(context, context.Config.Issuer, false);

            var crpFilePaths = GetCrpFilePaths(context, mandate);

            if (crpFilePaths == null)
            {
                return null;
            }

            return ProcessCrpFiles(context, crpFilePaths.Select(path => CreateFile(context, path)).Where(file => file != null).ToList());
        }

        /// <summary>
        /// Prefers the mandate's local files with a "crp" extension. Without a mandate, it asks for
        /// the files linked to the configuration file and maps each "cre" or "nmc" entry to the
        /// same path with a "crp" extension. Returns null when neither source is available or when
        /// either lookup throws; the exception is logged.
        /// </summary>
        private IEnumerable<string> GetCrpFilePaths(ProcessingContext context, IAmandineMandateInfo mandate)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            try
            {
                if (mandate != null)
                {
                    return mandate.LocalFilePaths.Where(path => fileSystem.GetExtension(path) == "crp").ToList();
                }
                else if (!string.IsNullOrWhiteSpace(context.Config.FilePath))
                {
                    // Relative linked paths are resolved against this folder. For a config at
                    // /books/main.cre, a linked entry "2024/ledger.cre" becomes
                    // /books/2024/ledger.crp.
                    var cresusFolder = fileSystem.GetDirectoryName(context.Config.FilePath);

                    // RunSync blocks until the asynchronous lookup finishes, so the list is
                    // complete before it is filtered.
                    return AmandineClient.GetLinkedFiles(context.Config.FilePath).RunSync()
                        .Where(path => fileSystem.GetExtension(path) == "cre" || fileSystem.GetExtension(path) == "nmc")
                        .Select(path => fileSystem.IsAbsolute(path) ? fileSystem.ChangeExtension(path, "crp") : fileSystem.ChangeExtension(fileSystem.CombinePath(cresusFolder, path), "crp"))
                        .ToList();
                }

                return null;
            }
            catch (Exception ex)
            {
                context.Logger.WriteLine(context.Config, "Could not access list of CRP files");
                context.Logger.WriteLine(context.Config, ex);
                return null;
            }
        }

        /// <summary>
        /// The classifier splits the loaded files and the parser reads the classified set.
        /// Unsupported files and files the parser ignored are combined and reported through the
        /// context's warning dispatcher, the one UpdateAccountingPlanTemplates wrapped. Only the
        /// parsed templates are returned.
        /// </summary>
        private IEnumerable<IAccountingPlanTemplate> ProcessCrpFiles(ProcessingContext context, IEnumerable<IFile> files)
        {
            var fileClassification = InterfaceProvider.Provide<IAccountingPlanClassifier>().Classify(context.Config, files);

            var parsingResult = InterfaceProvider.Provide<IAccountingPlanParser>().Parse(context.Config, fileClassification);

            var ignoredFiles = fileClassification.UnsupportedFiles.Concat(parsingResult.IgnoredFiles).ToList();

            FilesHelper.Instance.DispatchIgnoredFiles(context.DispatchWarning, ignoredFiles);

            return parsingResult.Items;
        }

        /// <summary>
        /// Turns a plan file path into an in-memory file named by a guid plus the path relative to
        /// the configuration folder. Every failure dispatches a FileNotFound warning and returns
        /// null; those warnings are what UpdateAccountingPlanTemplates collects to shield stored
        /// templates from obsolete marking.
        /// </summary>
        private IFile CreateFile(ProcessingContext context, string crpFilePath)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileReader = InterfaceProvider.Provide<IFileReader>();
                var fileFactory = InterfaceProvider.Provide<IFileFactory>();

                // Every path below either assigns the guid or returns, so the empty start value
                // never reaches the file name.
                string guid = "";

                context.Logger.WriteLine(context.Config, "Try loading accounting plan from file at path {0}", crpFilePath);

                // Before giving up on a missing path, a differently cased path is tried; this only
                // succeeds on a case-sensitive macOS file system.
                if (!fileSystem.FileExists(context.Config, crpFilePath))
                {
                    //updated path is returned if the file is on a macOS case sensitive system
                    var updatedCrpFilePath = TryGetActualCasingPathOnMacOS(context, crpFilePath);

                    if (!string.IsNullOrWhiteSpace(updatedCrpFilePath))
                    {
                        crpFilePath = updatedCrpFilePath;
                    }
                    else
                    {
                        context.DispatchWarning(WarningCode.FileNotFound, crpFilePath);
                        return null;
                    }
                }

                try
                {
                    // For paths containing ".crsync" with "exc" somewhere after that marker, the
                    // guid comes from the name of the folder holding the file. All other paths get
                    // their guid from AmandineClient.
                    if (crpFilePath.Contains(".crsync") && new string(crpFilePath.Skip(crpFilePath.IndexOf(".crsync")).ToArray()).Contains("exc"))
                    {
                        var directory = fileSystem.GetDirectoryName(crpFilePath);
                        var name = fileSystem.GetFileName(directory).ToLowerInvariant();

                        if (Guid.TryParse(name, out var guidResult))
                        {
                            // The "N" format gives 32 lowercase hex digits with no hyphens, the
                            // same form used in the other branch.
                            guid = guidResult.ToString("N");
                        }
                        else
                        {
                            context.Logger.WriteLine(context.Config, "Could not access CRE (nor NMC) file at {0}", crpFilePath.Replace(".crp", ".cre"));
                            context.Logger.WriteLine(context.Config, "Could not parse guid {0}", name);
                            // The warning names the path with ".crp" replaced by ".cre", and
                            // Replace changes every occurrence in the path.
                            context.DispatchWarning(WarningCode.FileNotFound, crpFilePath.Replace(".crp", ".cre"));
                            return null;
                        }
                    }
                    else
                    {
                        try
                        {
                            // RunSync blocks on the guid lookup; any failure that is not a
                            // SyncException goes straight to the catch below.
                            guid = AmandineClient.GetFileGuid(crpFilePath).RunSync().ToString("N");
                        }
                        catch (Quanotra.Synchro.Exception.SyncException ex)
                        {
                            if (ex.ErrorCode == Quanotra.Synchro.Exception.ErrorCode.FileNotFound)
                            {
                                // This exception is launched when the CRP file is opened in Cresus and is being edited.
                                // This work-arround allow to generate an identifier based on the CRP's name.
                                var name = fileSystem.GetFileName(crpFilePath);
                                // The hash is lowercased to match the lowercase hex that the "N"
                                // guid format produces, and the same file name always gives the
                                // same identifier.
                                guid = InterfaceProvider.Provide<IHashEncoder>().EncodeWithMD5(name).ToLowerInvariant();
                            }
                            else
                            {
                                // Any other sync error is rethrown into the enclosing catch and
                                // reported against the ".cre" path.
                                throw;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures while deriving the guid are reported against the ".cre" path, while
                    // the outer catch reports against the ".crp" path, so the warning shows which
                    // step failed.
                    context.Logger.WriteLine(context.Config, "Could not access CRE (nor NMC) file at {0}", crpFilePath.Replace(".crp", ".cre"));
                    context.Logger.WriteLine(context.Config, ex);
                    context.DispatchWarning(WarningCode.FileNotFound, crpFilePath.Replace(".crp", ".cre"));
                    return null;
                }

                context.Logger.WriteLine(context.Config, "Accounting plan has guid {0}", guid);

                // The guid and the relative path are joined with no separator, so the same plan
                // file loaded under different guids gets distinct names. The file's bytes are read
                // in full here.
                var guidedFile = fileFactory.Create(guid + fileSystem.GetRelativePath(fileSystem.GetDirectoryName(context.Config.FilePath), crpFilePath), fileReader.ReadBytes(context.Config, crpFilePath));

                return guidedFile;
            }
            catch (Exception ex)
            {
                // Failures while resolving paths or reading bytes end up here and are reported
                // against the plan file path.
                context.Logger.WriteLine(context.Config, "Could not access CRP file at {0}", crpFilePath);
                context.Logger.WriteLine(context.Config, ex);
                context.DispatchWarning(WarningCode.FileNotFound, crpFilePath);
                return null;
            }
        }

        /// <summary>
        /// Returns the first actual-casing path found on a case-sensitive macOS file system.
        /// Returns null on other platforms, on case-insensitive file systems, when no candidate
        /// exists or when the lookup throws; CreateFile treats null as a missing file.
        /// </summary>
        private string TryGetActualCasingPathOnMacOS(ProcessingContext context, string crpFilePath)
        {
            var platform = InterfaceProvider.Provide<IPlatform>();
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            if (platform.IsRunningOnMacOS())
            {
                try
                {
                    if (fileSystem.IsFileSystemCaseSensitive(crpFilePath))
                    {
                        context.Logger.WriteLine(context.Config, "File {0} is on a case sensitive file system, trying to retrieve actual casing path", crpFilePath);
                        // More than one candidate can come back, and only the first one is used.
                        var casingPaths = fileSystem.GetActualFileCasingPaths(crpFilePath);

                        if (casingPaths.Any())
                        {
                            var actualCasingPath = casingPaths.First();
                            context.Logger.WriteLine(context.Config, "Taking casing path {0}", actualCasingPath);
                            return actualCasingPath;
                        }

                        context.Logger.WriteLine(context.Config, "No casing path has been found");
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, so the caller still falls through to its
                    // FileNotFound warning.
                    context.Logger.WriteLine(context.Config, "Error trying to retrieve original case from path {0}", crpFilePath);
                    context.Logger.WriteLine(context.Config, ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the helper on first access and returns the same object on every later call.
        /// </summary>
        public static AccountingPlansHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AccountingPlansHelper();
                }

                return instance;
            }
        }
    }
}
