/*
 * Guesses a two-letter country code for a party or an address. For an address it tries the
 * explicit Country field, then the last line of the unstructured text. For a party it tries the
 * party's own address, then the BIC, the IBAN and the address of its financial institution, in
 * that order. Each step returns null when it finds nothing, so the next source is tried.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal static class CountryGuessExtensions
	{
		/// <summary>
		/// The party itself must not be null, since its Address is read directly.
		/// </summary>
		public static string GuessCountry(this IParty party)
		{
			return party.Address.GuessCountry() ?? party.GuessCountryFromFinancialInstitution();
		}

		public static string GuessCountry(this IAddress address)
		{
			if (!string.IsNullOrWhiteSpace(address?.Country))
			{
				return address?.Country;
			}

			if (!string.IsNullOrWhiteSpace(address?.Unstructured))
			{
				// Only the last line is checked, as that is where a country or zip prefix is
				// expected. Examples: "CH" returns "CH", and "CH-8001 Zürich" returns "CH".
				string lastLine = address?.Unstructured.SplitOnNewLine().LastOrDefault();
				if (!string.IsNullOrWhiteSpace(lastLine))
				{
					if (lastLine.IsCountryCode())
					{
						return lastLine;
					}
					if (lastLine.IsZipPrefixCountry())
					{
						return lastLine.Substring(0, 2);
					}
				}
			}

			return null;
		}

		private static string GuessCountryFromFinancialInstitution(this IParty party)
		{
			if (!string.IsNullOrWhiteSpace(party.FinancialInstitution?.Bic))
			{
				var utils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateBicUtils();
				if (utils.IsValid(party.FinancialInstitution?.Bic))
				{
					// Characters five and six of a canonical BIC are read as the country.
					return utils.Canonicalize(party.FinancialInstitution?.Bic).Substring(4,2);
				}
			}

			if (!string.IsNullOrWhiteSpace(party.Account?.Iban))
			{
				var utils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();
				if (utils.IsValid(party.Account?.Iban))
				{
					return utils.Canonicalize(party.Account?.Iban).Substring(0, 2);
				}
			}

			// The last source. It returns null when the party has no financial institution.
			return party.FinancialInstitution?.Address.GuessCountry();
		}

		private static bool IsCountryCode(this string address)
		{
			//This is a naive implementation. Only country codes are iso alpha2
			if (address.Length != 2)
			{
				return false;
			}

			return address.All(x => char.IsUpper(x));
		}

		/// <summary>
		/// Needs at least three characters, with '-' at index 2 and the first two upper-case.
		/// "DE-10115 Berlin" qualifies, but "de-10115" does not.
		/// </summary>
		private static bool IsZipPrefixCountry(this string address)
		{
			// This is a naive implementation. Only iso alpha2 are prefixed with '-'
			// "^[A-Z]{2,2}-"
			if (address.Length < 3 || address[2] != '-')
			{
				return false;
			}

			return char.IsUpper(address[0]) && char.IsUpper(address[1]);
		}
	}
}
