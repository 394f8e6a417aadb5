/*
 * Extension predicates used by the payment type guesser to classify payments, currencies and
 * parties. A blank or null input makes each predicate return false, except IsForeign on a party,
 * which itself dereferences the party. A party counts as foreign when either its IBAN or its
 * institution points outside "CH".
 */
using Quanotra.Banking.Model.Payment;
using System;
using Quanotra.Banking.Business.Payment;


namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal static class GuessExtensions
    {


        public static bool IsIsr(this IAtomicPayment payment)
        {
            return string.IsNullOrWhiteSpace(payment?.RemittanceInformation?.ReferenceNumber) == false;
        }


        /// <summary>
        /// The compare is case-insensitive on the input side, so "eur" and "EUR" give the same
        /// result.
        /// </summary>
        public static bool IsEuro(this string currency)
        {
            return string.IsNullOrWhiteSpace(currency) == false && currency.ToUpper() == CurrencyCodes.Euro;
        }


        /// <summary>
        /// A blank currency is not foreign, and both Swiss franc and euro count as non-foreign
        /// currencies.
        /// </summary>
        public static bool IsForeignCurrency(this string currency)
        {
            return string.IsNullOrWhiteSpace(currency) == false && currency.ToUpper() != CurrencyCodes.SwissFranc && IsEuro(currency) == false;
        }


        public static bool IsForeign(this IParty party)
        {
            return IsForeign(party.Account) || IsForeign(party.FinancialInstitution);
        }


        public static bool IsForeign(this IAccount account)
        {
            // The first two IBAN characters are read as the country code, so an IBAN of "FR76..."
            // is foreign and "CH93..." is not.
            return string.IsNullOrWhiteSpace(account?.Iban) == false && account.Iban.Length > 2 && account.Iban.Substring(0, 2).ToUpper() != "CH";
        }


        public static bool IsForeign(this IFinancialInstitution finInstitution)
        {
            // BIC characters five and six hold the country, so "ABCDDEFF" yields "DE" and is
            // foreign. Length must exceed 6 before Substring(4, 2) is read.
            bool IsBicForeign = string.IsNullOrWhiteSpace(finInstitution?.Bic) == false && finInstitution.Bic.Length > 6 && finInstitution.Bic.Substring(4, 2).ToUpper() != "CH";
            bool IsAddressForeign = string.IsNullOrWhiteSpace(finInstitution?.Address?.Country) == false && finInstitution.Address.Country.ToUpper() != "CH";
            return IsBicForeign || IsAddressForeign;
        }


    }


}
