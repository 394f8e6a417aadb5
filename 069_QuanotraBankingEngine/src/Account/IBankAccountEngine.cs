/*
 * Declares the contract for bank accounts of two kinds, IBAN and BVR, keyed by Guid and scoped per
 * IUserConfig. CreateAccount takes a whole account, but changes go through a type-specific Modify
 * method that receives every editable field at once. ValidateAccount takes the account type
 * explicitly. The lookup methods cross-reference accounts by IBAN, BVR number, QR-IBAN, bank id
 * and linked IBAN account.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Account
{
    public interface IBankAccountEngine
    {
        void CreateAccount(IUserConfig config, IBankAccount account);
        /// <summary>
        /// Takes the full set of editable IBAN-account fields in one call, together with an
        /// IValidationReport to receive findings.
        /// </summary>
        void ModifyIbanAccount(
            IUserConfig config, 
            Guid accountId, 
            string title, 
            string description, 
            IFinancialInstitution bankBranch, 
            string currency, 
            IParty party, 
            string ownerName, 
            IAddress ownerAddress, 
            string importPath, 
            IOrderGenerationOptions generationOptions, 
            IAccountingOptions accountingOptions, 
            IEnumerable<IIbanAccountingPlan> accountingPlans, 
            IIbanAccountingPlan defaultAccountingPlan, 
            string eBankingUrl, 
            string downloadsPath, 
            IValidationReport report);
        void ModifyBvrAccount(
            IUserConfig config, 
            Guid accountId, 
            string title, 
            string description, 
            string qrIban, 
            IFinancialInstitution bankBranch, 
            string cresusFilePrefix, 
            IBvrReferenceFormat referenceFormat, 
            IParty party, 
            string beneficiaryName, 
            IAddress beneficiaryAddress, 
            string importPath, 
            IEnumerable<IBvrAccountingPlan> accountingPlans, 
            IBvrAccountingPlan defaultAccountingPlan, 
            IValidationReport report);
        void ValidateAccount(
            IUserConfig config, 
            Guid accountId, 
            BankAccountType accountType, 
            IValidationReport report);
        void DeleteAccount(IUserConfig config, Guid accountId);

        IEnumerable<IBankAccount> GetAllAccounts(IUserConfig config);
        IEnumerable<IIbanAccount> GetAllIbanAccounts(IUserConfig config);
        IEnumerable<IBvrAccount> GetAllBvrAccounts(IUserConfig config);
        IBankAccount GetAccount(IUserConfig config, Guid accountId);
        bool AccountExists(IUserConfig config, Guid accountId);
        /// <summary>
        /// The nullable result leaves room for no matching account.
        /// </summary>
        Guid? GetAccountIdFromIban(IUserConfig config, string iban);
        /// <summary>
        /// Returns a sequence, so more than one BVR account can answer to the same number or
        /// QR-IBAN.
        /// </summary>
        IEnumerable<IBvrAccount> GetBvrAccountsFromBvrNumberOrQrIban(IUserConfig config, string bvrNumber, string qrIban);
        IEnumerable<Guid> GetIbanAccountsFromBvrNumber(IUserConfig config, string bvrNumber);
        bool AccountsWithBankIdExist(IUserConfig config, Guid bankId);
        /// <summary>
        /// Lists only the Guids of the BVR accounts tied to a given IBAN account id.
        /// </summary>
        IEnumerable<Guid> GetBvrAccountsWithIbanId(IUserConfig config, Guid ibanAccountId);
    }
}
