/*
 * Classifies an atomic payment into a PaymentType through an ordered chain of checks. The order is
 * QR IBAN first, then reference number, then foreign currency, then creditor location. The first
 * check that succeeds decides the type. The creditor counts as foreign when its IBAN prefix is not
 * CH or LI or, without an IBAN, when its BIC or institution address gives a country other than
 * those two.
 */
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
		/// Examples: USD to a DE IBAN gives International, USD to a CH IBAN gives
		/// DomesticForeignCurrency, and EUR to a DE IBAN gives Sepa. CHF to an IBAN whose country
		/// is outside the SEPA list gives International.
		/// </summary>
		public static PaymentType GuessType(this IAtomicPayment payment)
		{
			if (payment.IsQrIban())
			{
				return PaymentType.DomesticQrIban;
			}

			// Any non-blank reference number makes the payment Isr, whatever its currency or
			// creditor.
			if (IsIsr(payment))
			{
				return PaymentType.Isr;
			}

			// A currency other than CHF or EUR gives International or DomesticForeignCurrency. An empty
			// currency counts as domestic.
			if (IsForeignCurrency(payment.Currency))
			{
				if (IsForeign(payment.Creditor))
				{
					return PaymentType.International;
				}
				return PaymentType.DomesticForeignCurrency;
			}

			if (IsForeign(payment.Creditor))
			{
				if (IsEuro(payment.Currency) && payment.Creditor.IsSepa())
				{
					return PaymentType.Sepa;
				}
				return PaymentType.International;
			}

			return PaymentType.Domestic;

		}

		private static bool IsIsr(this IAtomicPayment payment) => !string.IsNullOrWhiteSpace(payment?.RemittanceInformation?.ReferenceNumber);
		private static bool IsEuro(this string currency) => !string.IsNullOrWhiteSpace(currency) && currency.ToUpper() == CurrencyCodes.Euro;
		private static bool IsForeignCurrency(this string currency) => !string.IsNullOrWhiteSpace(currency) && currency.ToUpper() != CurrencyCodes.SwissFranc && !IsEuro(currency);

		/// <summary>
		/// The institution check only counts when the account has no IBAN, because its overload
		/// returns false whenever an IBAN is given.
		/// </summary>
		private static bool IsForeign(this IParty party) => IsForeign(party.Account) || party.FinancialInstitution.IsForeign(party?.Account?.Iban);

		private static bool IsForeign(this IAccount account)
			=> !string.IsNullOrWhiteSpace(account?.Iban) && account.Iban.Length > 2 &&
			(account?.Iban.Substring(0, 2).ToUpperInvariant() is string prefix && prefix != "CH" && prefix != "LI");

		/// <summary>
		/// Used only without an IBAN. The BIC must be longer than six characters before its country
		/// part is read; otherwise the institution's address country decides.
		/// </summary>
		private static bool IsForeign(this IFinancialInstitution finInstitution, string iban)
		{
			if (string.IsNullOrWhiteSpace(iban))
			{
				return
					(finInstitution?.Bic?.Length > 6 &&
					(finInstitution?.Bic?.Substring(4, 2)?.ToUpperInvariant() is string prefixBic && !string.IsNullOrWhiteSpace(prefixBic) && prefixBic != "CH" && prefixBic != "LI"))
					||
					(finInstitution?.Address?.GuessCountry()?.ToUpperInvariant() is string prefixAdress && !string.IsNullOrWhiteSpace(prefixAdress) && prefixAdress != "CH" && prefixAdress != "LI");
			}
			return false;
		}

		/// <summary>
		/// Is false unless the factory's IBAN utilities are the concrete IbanUtils type.
		/// </summary>
		private static bool IsQrIban(this IAtomicPayment payment)
			=> InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() is IbanUtils utils && utils.IsQrIban(payment?.Creditor?.Account?.Iban);
	}
}
