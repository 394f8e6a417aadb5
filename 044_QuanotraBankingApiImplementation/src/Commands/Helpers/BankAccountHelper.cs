/*
 * Recomputes validation for bank accounts and stores it only where the result differs from the
 * stored one. Templates, services, contracts and reconciliation settings are loaded once per call
 * and shared by every account's Validate call, which filters services and contracts per account.
 * ValidateBankAccountsAfterContractChange narrows the set to one bank's accounts and reuses the
 * same path. Callers reach the class through the lazily created Instance, since its constructor is
 * private.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Business.Account.Validation;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class BankAccountHelper
    {
        private static BankAccountHelper instance;

        /// <summary>
        /// When no list is given, every account from the engine is checked.
        /// </summary>
        public void UpdateBankAccountsValidation(ProcessingContext context,
            IEnumerable<IBankAccount> accountsToValidate = null)
        {
            var accountEngine = context.Provider.Get<IBankAccountEngine>();

            var accounts = accountsToValidate ?? accountEngine.GetAllAccounts(context.Config);
            var templates = context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);
            var services = context.Provider.Get<IBankingServiceEngine>().GetAllServices(context.Config);
            var contracts = context.Provider.Get<ITransmissionContractEngine>().GetAllContracts(context.Config);
            var reconciliationEnabled = context.Settings.Get("Reconciliation.Enabled", false);
            var startingDate = context.Settings.Get("Reconciliation.StartingDate", false);

            foreach (var bankAccount in accounts)
            {
                var validatedAccount = bankAccount.Validate(context, templates, services, contracts, reconciliationEnabled, startingDate);

                // The engine is written to only when the new validation differs, so unchanged
                // accounts cause no update.
                if (!validatedAccount.Validation.IsEqual(bankAccount.Validation))
                {
                    accountEngine.ValidateAccount(context.Config, bankAccount.Identification, bankAccount.Type, validatedAccount.Validation);
                }
            }
        }

        public void ValidateBankAccountsAfterContractChange(ProcessingContext context, Guid bankId)
        {
            var accountEngine = context.Provider.Get<IBankAccountEngine>();
            // Accounts whose BankId is null never equal bankId and are skipped; if none match,
            // nothing is written.
            UpdateBankAccountsValidation(context, accountEngine.GetAllAccounts(context.Config).Where(acc => acc.BankId == bankId).ToList());
        }

        public static BankAccountHelper Instance
        {
            get
            {
                if (instance == null) instance = new BankAccountHelper();
                return instance;
            }
        }

        private BankAccountHelper() { }

    }
}
