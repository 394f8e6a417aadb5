using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IBankAccountFactory interface
    /// </summary>
    public interface IBankAccountFactory : IJsonSerializable<IBankAccount>
    {
        /// <summary>
        /// Create a new IIbanAccount instance
        /// </summary>
        /// <param name="identification">The unique identification</param>
        /// <param name="title">The title</param>
        /// <param name="description">The user defined description</param>
        /// <param name="bankId">The bank identification</param>
        /// <param name="bankBranch">The financial institution</param>
        /// <param name="importPath">The last import path</param>
        /// <param name="accountingPlans">The user accounting plans</param>
        /// <param name="defaultAccountingPlan">The default used accounting plan</param>
        /// <param name="iban">The Iban</param>
        /// <param name="currency">The currency</param>
        /// <param name="ownerName">The owner name</param>
        /// <param name="ownerAddress">The owner address</param>
        /// <param name="generationOptions">The generation options</param>
        /// <param name="accountingOptions">The accounting options</param>
        /// <param name="eBankingUrl">The eBanking URL</param>
        /// <param name="downloadsPath">The path of the folder to where downloaded financial statements are stored.</param>
        /// <returns>An instance of IIbanAccount</returns>
        IIbanAccount CreateIban(Guid identification, string title, string description, Guid? bankId, IFinancialInstitution bankBranch, string importPath, IEnumerable<IAccountingPlan> accountingPlans, IAccountingPlan defaultAccountingPlan, string iban, string currency, string ownerName, IAddress ownerAddress, IOrderGenerationOptions generationOptions, IAccountingOptions accountingOptions, string eBankingUrl, string downloadsPath);
        
        /// <summary>
        /// Create a new IBvrAccount instance
        /// </summary>
        /// <param name="identification">The unique identification</param>
        /// <param name="title">The title</param>
        /// <param name="description">The user defined description</param>
        /// <param name="bankId">The bank</param>
        /// <param name="bankBranch">The financial institution</param>
        /// <param name="importPath">The last import path</param>
        /// <param name="accountingPlans">The user accounting plans</param>
        /// <param name="defaultAccountingPlan">The default used accounting plan</param>
        /// <param name="bvrNumber">The Bvr number</param>
        /// <param name="qrIban">The Qrbill Iban</param>
        /// <param name="ibanAccountId">The associated Iban account id</param>
        /// <param name="cresusFilePrefix">The Cresus prefix file name</param>
        /// <param name="referenceFormat">The reference number format</param>
        /// <param name="beneficiaryName">The beneficiary name</param>
        /// <param name="beneficiaryAddress">The beneficiary address</param>
        /// <returns>An instance of IBvrAccount</returns>
        IBvrAccount CreateBvr(Guid identification, string title, string description, Guid? bankId, IFinancialInstitution bankBranch, string importPath, IEnumerable<IAccountingPlan> accountingPlans, IAccountingPlan defaultAccountingPlan, string bvrNumber, string qrIban, Guid ibanAccountId, string cresusFilePrefix, IBvrReferenceFormat referenceFormat, string beneficiaryName, IAddress beneficiaryAddress);
    }
}
