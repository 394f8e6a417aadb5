/*
 * Maps camt.053 V4 statement classes into the banking model: amounts, opening and closing
 * balances, remittance information, parties, accounts, addresses and financial institutions. Each
 * method resolves its model factory from InterfaceProvider and reads the source through
 * null-conditional chains, so most missing sub-elements become null arguments to the factory.
 * ExtractParty and ExtractOwner compose ExtractAddress, ExtractAccount and
 * ExtractFinancialInstitution, and ExtractFinancialInstitution in turn reuses ExtractAddress. The
 * IUserConfig is handed down through these calls.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using System;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Business.Implementation.Statement
{
    internal static class StatementExtensions
    {
        public static IAmountInfo ExtractAmount(this Resources.Camt053.V4.EntryTransaction4 transactionDetails, IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IAmountInfoFactory>();
            // A missing entry or amount becomes 0 instead of failing; the transaction amount,
            // currency and rate stay nullable.
            return factory.Create(transactionDetails?.Amt?.Value ?? 0.0m,
                                    transactionDetails?.Amt?.Ccy,
                                    transactionDetails?.AmtDtls?.TxAmt?.Amt?.Value,
                                    transactionDetails?.AmtDtls?.TxAmt?.Amt?.Ccy,
                                    transactionDetails?.AmtDtls?.TxAmt?.CcyXchg?.XchgRate
                                );
        }

        /// <summary>
        /// Scans every balance entry and keeps only the CLBD and OPBD types, ignoring other types.
        /// If a type appears more than once, the last one wins. The currency is taken only from the
        /// OPBD entry, so a statement with only a CLBD balance yields a null currency. A null array
        /// gives all three values as null.
        /// </summary>
        public static IBalance ExtractBalance(this Resources.Camt053.V4.CashBalance3[] balanceInfo, IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IBalanceFactory>();

            decimal? accountOpeningBalance = null;
            decimal? accountClosingBalance = null;
            string accountCurrency = null;
            if (balanceInfo != null)
            {

                foreach (var balance in balanceInfo)
                {
                    // The as-cast to a nullable enum yields null when Item is missing or is not a
                    // BalanceType12Code, and null matches no case.
                    switch (balance.Tp?.CdOrPrtry?.Item as Resources.Camt053.V4.BalanceType12Code?)
                    {
                        case Resources.Camt053.V4.BalanceType12Code.CLBD:
                            accountClosingBalance = balance.Amt?.Value;
                            break;
                        case Resources.Camt053.V4.BalanceType12Code.OPBD:
                            accountOpeningBalance = balance.Amt?.Value;
                            accountCurrency = balance.Amt?.Ccy;
                            break;
                    }
                }
            }
            return factory.Create(
                                accountOpeningBalance,
                                accountClosingBalance,
                                accountCurrency);
        }

        public static IRemittanceInformation ExtractRemittanceInformation(this Resources.Camt053.V4.RemittanceInformation7 remittance, IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IRemittanceInformationFactory>();

            // Unstructured lines take precedence over structured data. If both are null, or
            // remittance itself is null, the method returns null.
            if (remittance != null)
            {
                if (remittance.Ustrd != null)
                {
                    // Unstructured
                    var communication = string.Join(System.Environment.NewLine, remittance.Ustrd);
                    // Lines are joined with the platform newline, so ["INV 1", "INV 2"] becomes
                    // one communication of two lines.
                    return factory.CreateFromCommunication(communication);
                }
                else if (remittance.Strd != null)
                {
                    // Structured
                    var refInfType = remittance.Strd?[0]?.CdtrRefInf?.Tp?.CdOrPrtry?.Item;
                    // Only the first structured entry is read, and any further Strd entries are
                    // ignored. Additional remittance text in that entry wins over its creditor
                    // reference.
                    var refinfo = remittance.Strd?[0]?.AddtlRmtInf;
                    if (refinfo != null)
                    {
                        return factory.CreateFromCommunication(string.Join(System.Environment.NewLine, refinfo));
                    }
                    // An SCOR document type makes Ref a creditor reference. Any other type, a
                    // proprietary one, or a missing one falls through and treats the same Ref as a
                    // plain reference number.
                    if (refInfType != null && refInfType is Resources.Camt053.V4.DocumentType3Code code && code == Resources.Camt053.V4.DocumentType3Code.SCOR)
                    {
                        var sCORRefereceNumber = remittance.Strd?[0]?.CdtrRefInf?.Ref;
                        return factory.CreateFromCreditorReference(sCORRefereceNumber);
                    }
                    var referenceNumber = remittance.Strd?[0]?.CdtrRefInf?.Ref;
                    return factory.CreateFromReferenceNumber(referenceNumber);
                }
                
            }
            return null;
        }


        /// <summary>
        /// Takes its three sources as plain parameters, any of which may be null. A null partyInfo
        /// gives a null name and address, a null accountInfo gives a null account, and a null
        /// institution source gives a null institution.
        /// </summary>
        public static IParty ExtractParty(IUserConfig config, Resources.Camt053.V4.PartyIdentification43 partyInfo, Resources.Camt053.V4.CashAccount24 accountInfo, Resources.Camt053.V4.BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo)
        {
            var factory = InterfaceProvider.Provide<IPartyFactory>();

            var name = partyInfo?.Nm;
            // The type pattern doubles as a null check, so ExtractAddress runs only when a
            // PostalAddress6 is actually present.
            var adress = partyInfo?.PstlAdr is Resources.Camt053.V4.PostalAddress6 postalAddressInfo ? postalAddressInfo.ExtractAddress(config) : null;
            var account = accountInfo?.Id is Resources.Camt053.V4.AccountIdentification4Choice accountIdInfo ? accountIdInfo.ExtractAccount(config) : null;
            var finInst = financialInstitutionInfo != null ? financialInstitutionInfo.ExtractFinancialInstitution(config) : null;

            return factory.Create(name, adress, account, finInst);
        }

        /// <summary>
        /// Same result shape as ExtractParty, but every part comes from one account record: the
        /// owner's name and address, the account id, and the servicing institution.
        /// </summary>
        public static IParty ExtractOwner(this Resources.Camt053.V4.CashAccount25 ownerInfo, IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IPartyFactory>();

            var name = ownerInfo?.Ownr?.Nm;
            // The ?. operator skips ExtractAddress and yields null when there is no owner or no
            // postal address.
            var adress = ownerInfo?.Ownr?.PstlAdr?.ExtractAddress(config);
            var account = ownerInfo?.Id?.ExtractAccount(config);
            var finInst = ownerInfo?.Svcr?.ExtractFinancialInstitution(config);

            return factory.Create(name, adress, account, finInst);
        }


        /// <summary>
        /// A GenericAccountIdentification1 item becomes an account number built from its Id. Any
        /// other non-null item is cast to a string and treated as an IBAN. A null choice or a null
        /// item gives null.
        /// </summary>
        public static IAccount ExtractAccount(this Resources.Camt053.V4.AccountIdentification4Choice accountInfo, IUserConfig config)
        {
            var accountFactory = InterfaceProvider.Provide<IAccountFactory>();
            if (accountInfo != null && accountInfo.Item != null)
            {
                if (accountInfo.Item is Resources.Camt053.V4.GenericAccountIdentification1 n)
                {
                    return accountFactory.CreateFromNumber(n.Id);
                }
                else
                {
                    return accountFactory.CreateFromIban((String)accountInfo.Item);
                }
            }
            return null;
        }


        /// <summary>
        /// A null postalAddressInfo is not rejected; each part then goes to the factory as null.
        /// </summary>
        public static IAddress ExtractAddress(this Resources.Camt053.V4.PostalAddress6 postalAddressInfo, IUserConfig config)
        {
            var addressFactory = InterfaceProvider.Provide<IAddressFactory>();

            var street = postalAddressInfo?.StrtNm;
            var buildingNumber = postalAddressInfo?.BldgNb;
            var postalCode = postalAddressInfo?.PstCd;
            var town = postalAddressInfo?.TwnNm;
            var country = postalAddressInfo?.Ctry;

            IAddress address = addressFactory.Create(street, buildingNumber, postalCode, town, country, "");
            return address;
        }

        public static IFinancialInstitution ExtractFinancialInstitution(this Resources.Camt053.V4.BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo, IUserConfig config)
        {
            var institutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

            // Without FinInstnId nothing is extracted and the result is null, even if BrnchId is
            // present.
            if (financialInstitutionInfo != null && financialInstitutionInfo.FinInstnId != null)
            {
                var bic = financialInstitutionInfo.FinInstnId?.BICFI;
                // The branch name is used as a fallback when the institution itself has no name.
                var name = financialInstitutionInfo.FinInstnId?.Nm ?? financialInstitutionInfo.BrnchId?.Nm;
                var address = financialInstitutionInfo.FinInstnId?.PstlAdr is Resources.Camt053.V4.PostalAddress6 postalAddress ? postalAddress.ExtractAddress(config) : null;
                var clearingCode = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.MmbId;
                var clearingType = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;
                // The Othr identifier is what gets passed on as the postal code.
                var postalCode = financialInstitutionInfo.FinInstnId?.Othr?.Id;

                // The institution is first built from its name, address and clearing data, and the
                // postal code and BIC are then added through the chained With calls.
                return institutionFactory.CreateFromAll(name, address, clearingType, clearingCode)
                                         .WithPostalCode(postalCode)
                                         .WithBic(bic);
            }
            return null;
        }
    }
}
