/*
 * Works out which national bank-code scheme an institution's bank code belongs to, when the
 * institution has a code but no scheme. It first takes the country from the institution's address
 * or, failing that, from the IBAN. It then checks the code against the format pattern of each
 * scheme whose name begins with that country code. CHBCC is the fallback whenever no scheme can be
 * chosen. Domestic-style payment types also go straight to CHBCC.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal static class BankCodeTypeGuessExtensions
	{
		/// <summary>
		/// Format patterns keyed by scheme, where the first two letters of each key are the country
		/// that GuessBankCodeType matches on. A null pattern, as for THCBC, accepts any code once
		/// the country matches. Several keys can share a country (CHBCC and CHSIC), and the first
		/// matching entry in enumeration order wins.
		/// </summary>
		private static Dictionary<Business.Payment.BankCodeType, Regex> BankCodePatterns = new Dictionary<Business.Payment.BankCodeType, Regex>
		{
			{ Business.Payment.BankCodeType.ATBLZ, new Regex("^[0-9]{5,5}$") },
			{ Business.Payment.BankCodeType.AUBSB, new Regex("^[0-9]{6,6}$") },
			{ Business.Payment.BankCodeType.CACPA, new Regex("^[0-9]{9,9}$") },
			{ Business.Payment.BankCodeType.CHBCC, new Regex("^[0-9]{3,5}$") },
			{ Business.Payment.BankCodeType.CHSIC, new Regex("^[0-9]{6,6}$") },
			{ Business.Payment.BankCodeType.CNAPS, new Regex("^[0-9]{12,12}$") },
			{ Business.Payment.BankCodeType.DEBLZ, new Regex("^[0-9]{8,8}$") },
			{ Business.Payment.BankCodeType.ESNCC, new Regex("^[0-9]{8,9}$") },
			{ Business.Payment.BankCodeType.GBDSC, new Regex("^[0-9]{6,6}$") },
			{ Business.Payment.BankCodeType.GRBIC, new Regex("^[0-9]{7,7}$") },
			{ Business.Payment.BankCodeType.HKNCC, new Regex("^[0-9]{3,3}$") },
			{ Business.Payment.BankCodeType.IENCC, new Regex("^[0-9]{6,6}$") },
			{ Business.Payment.BankCodeType.INFSC, new Regex("^[a-zA-Z0-9]{11,11}$") },
			{ Business.Payment.BankCodeType.ITNCC, new Regex("^[0-9]{10,10}$") },
			{ Business.Payment.BankCodeType.JPZGN, new Regex("^[0-9]{7,7}$") },
			{ Business.Payment.BankCodeType.NZNCC, new Regex("^[0-9]{6,6}$") },
			{ Business.Payment.BankCodeType.PLKNR, new Regex("^[0-9]{8,8}$") },
			{ Business.Payment.BankCodeType.PTNCC, new Regex("^[0-9]{8,8}$") },
			{ Business.Payment.BankCodeType.RUCBC, new Regex("^[0-9]{9,9}$") },
			{ Business.Payment.BankCodeType.SESBA, new Regex("^[0-9]{4,4}$") },
			{ Business.Payment.BankCodeType.SGIBG, new Regex("^([0-9]{7,7})|([0-9]{3,4})$") },
			{ Business.Payment.BankCodeType.THCBC, null },
			{ Business.Payment.BankCodeType.TWNCC, new Regex("^[0-9]{7,7}$") },
			{ Business.Payment.BankCodeType.USABA, new Regex("^[0-9]{9,9}$") },
			{ Business.Payment.BankCodeType.USPID, new Regex("^[0-9]{4,4}$") },
			{ Business.Payment.BankCodeType.ZANCC, new Regex("^[0-9]{6,6}$") }
		};

		/// <summary>
		/// Returns the institution unchanged when it is null, has a blank bank code, or already has
		/// a scheme. Otherwise it returns a copy carrying a guessed scheme name.
		/// </summary>
		public static IFinancialInstitution GuessBankCodeType(this IFinancialInstitution institution, IUserConfig config, string iban, PaymentType? paymentType)
		{
			var logger = InterfaceProvider.Provide<ILogger>();

			if (!string.IsNullOrWhiteSpace(institution?.BankCode))
			{
				if (string.IsNullOrWhiteSpace(institution?.BankCodeType))
				{
					// For these payment types CHBCC is chosen without looking at the code's format
					// or the country.
					if (paymentType.HasValue && (paymentType.Value == PaymentType.Domestic || paymentType.Value == PaymentType.BankIs || paymentType.Value == PaymentType.DomesticForeignCurrency))
					{
						return institution.WithBankCodeType(Business.Payment.BankCodeType.CHBCC.ToString());
					}

					// A null matcher means no country was found, so the loop is skipped and the
					// CHBCC fallback applies.
					var matcher = institution.GetMatcher(iban);
					if (matcher != null)
					{
						// Hyphens are removed before matching, so "08-390" becomes "08390".
						var canonicalCode = institution.BankCode.CanonicalizeBankCode();

						// Remove leading zeros
						var canonicalNoLeadingZeros = canonicalCode.TrimStart('0');

						foreach (var pattern in BankCodePatterns)
						{
							if (pattern.Key.ToString().StartsWith(matcher))
							{
								// Both forms are tried, so a code with padding zeros can still fit
								// a shorter pattern. Worked example: with matcher "CH", "012345"
								// fails CHBCC (3 to 5 digits) but "12345" passes, giving CHBCC.
								if ((pattern.Value == null) || pattern.Value.Match(canonicalCode).Success || pattern.Value.Match(canonicalNoLeadingZeros).Success)
								{
									return institution.WithBankCodeType(pattern.Key.ToString());
								}
							}
						}
					}

					// Reached when there is no country, or when no scheme for that country accepts
					// the code.
					logger.WriteLine(config, "Could not guess type for institution with name {0}. Using CHBCC...", institution.Name);
					return institution.WithBankCodeType(Business.Payment.BankCodeType.CHBCC.ToString());
				}
			}
			return institution;
		}

		/// <summary>
		/// Prefers the country guessed from the institution's address, upper-cased, over the IBAN's
		/// first two characters. The IBAN is only used if it validates. Returns null when neither
		/// source gives a country.
		/// </summary>
		private static string GetMatcher(this IFinancialInstitution institution, string iban)
		{
			var country = institution?.Address?.GuessCountry();

			if (!string.IsNullOrWhiteSpace(country))
			{
				return country.ToUpperInvariant();
			}

			if (!string.IsNullOrWhiteSpace(iban))
			{
				var utils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();
				if (utils.IsValid(iban))
				{
					// Substring runs on the canonical IBAN, not the raw input, so spacing or case
					// in the input does not affect the prefix.
					return utils.Canonicalize(iban).Substring(0,2);
				}
			}

			return null;
		}

		private static string CanonicalizeBankCode(this string bankCode) => bankCode.Replace("-", "");
	}
}
