using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Base;
using System;
using Quanotra.Banking.Business.Implementation.Utils;

namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal static class TypeGuessExtensions
	{
		/// <summary>
		/// The order of checks matters: a QR IBAN wins over an ISR reference, and both win over any
		/// currency or country rule.
		/// </summary>
		public static PaymentType GuessType(this IAtomicPayment payment)
		{
			if (payment.IsQrIban())
			{
				return PaymentType.QRBillPayment;
			}

			if (payment.IsIsr())
			{
				return PaymentType.IsrPayment;
			}

			// A currency other than CHF or EUR gives CreditAvi or ForeignPayment. An empty
			// currency counts as domestic.
			if (payment.Currency.IsForeignCurrency())
			{
				if (payment.Creditor.IsForeign())
				{
					return PaymentType.CreditAvi;
				}
				return PaymentType.ForeignPayment;
			}

			if (payment.Creditor.IsForeign())
			{
				// EUR to a foreign creditor is SEPA only if the IBAN prefix is in the SEPA list.
				if (payment.Currency.IsEuro() && payment.Creditor.IsSepa())
				{
					return PaymentType.SepaPayment;
				}
				return PaymentType.CreditAvi;
			}

			return PaymentType.DomesticPayment;

		}

		private static bool IsIsr(this IAtomicPayment payment) => !string.IsNullOrWhiteSpace(payment?.RemittanceInformation?.ReferenceNumber);
		private static bool IsEuro(this string currency) => !string.IsNullOrWhiteSpace(currency) && currency.ToUpper() == CurrencyCodes.Euro;
		private static bool IsForeignCurrency(this string currency) => !string.IsNullOrWhiteSpace(currency) && currency.ToUpper() != CurrencyCodes.SwissFranc && !currency.IsEuro();

		/// <summary>
		/// CH and LI count as domestic. The institution is checked only when the account has no
		/// IBAN.
		/// </summary>
		private static bool IsForeign(this IParty party) => party.Account.IsForeign() || party.FinancialInstitution.IsForeign(party?.Account?.Iban);

		private static bool IsForeign(this IAccount account)
			=> !string.IsNullOrWhiteSpace(account?.Iban) && account.Iban.Length > 2 &&
			(account?.Iban.Substring(0, 2).ToUpperInvariant() is string prefix && prefix != "CH" && prefix != "LI");

		private static bool IsForeign(this IFinancialInstitution finInstitution, string iban)
		{
			if (string.IsNullOrWhiteSpace(iban))
			{
				// Requires a BIC longer than 6 characters before reading country characters 5 and
				// 6.
				return
					(finInstitution?.Bic?.Length > 6 &&
					(finInstitution?.Bic?.Substring(4, 2)?.ToUpperInvariant() is string prefixBic && !string.IsNullOrWhiteSpace(prefixBic) && prefixBic != "CH" && prefixBic != "LI"))
					||
					(finInstitution?.Address?.GuessCountry()?.ToUpperInvariant() is string prefixAdress && !string.IsNullOrWhiteSpace(prefixAdress) && prefixAdress != "CH" && prefixAdress != "LI");
			}
			return false;
		}

		private static bool IsQrIban(this IAtomicPayment payment)
			=> InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() is IbanUtils utils && utils.IsQrIban(payment?.Creditor?.Account?.Iban);
	}
}
