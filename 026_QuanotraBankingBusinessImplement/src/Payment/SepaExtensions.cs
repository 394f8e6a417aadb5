/*
 * Decides whether a party's IBAN country belongs to the fixed list of SEPA countries.
 */
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Payment;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal static class SepaExtensions
	{
		/// <summary>
		/// Two-letter upper-case prefixes compared against the IBAN's first two characters.
		/// </summary>
		private static string[] Countries = new[]
		{
			"IS", "LI", "NO", "MC", "CH", "SM",
			"BG", "HR", "CZ", "DK", "HU", "PL", "RO", "SE",
			"GB", "GI",
			"AT", "BE", "CY", "EE", "FI", "FR", "DE", "GR", "IE", "IT", "LV", "LT", "LU", "MT", "NL", "PT", "SK", "SI", "ES",
			"AX", "GF", "GP", "MQ", "YT", "BL", "MF", "RE", "PM"
		};

		/// <summary>
		/// Returns false for a null party, a missing account, or an IBAN of two characters or
		/// fewer. The prefix is upper-cased, so "de…" matches "DE".
		/// </summary>
		public static bool IsSepa(this IParty party)
		{
			return
				!string.IsNullOrWhiteSpace(party?.Account?.Iban) &&
				(party.Account.Iban.Length > 2) &&
				Countries.Contains(party.Account.Iban.Substring(0, 2).ToUpper());
		}
	}
}
