using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Bvr;
using System;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
	internal static class V11Extensions
	{
		/// <summary>
		/// Returns type code 1 (not reversed), 2 or 3. Codes 06 and 46 count as debit transaction
		/// codes and all others as credit.
		/// </summary>
		public static string GenerateTransactionTypeCode(this string transactionCode, bool isCredit, bool? reversalIndicator)
		{
			if (transactionCode == null || reversalIndicator == null)
			{
				return "1"; //NOT_REVERSED
			}

			var creditCode = transactionCode != "06" && transactionCode != "46";
			if (reversalIndicator.Value)
			{
				// A reversal read on the side that matches the code's own direction is encoded as
				// 3.
				if(creditCode == isCredit) //credit transaction reversed can only be read in debit, and inverse for debit transaction
				{
					return "3"; //REVERSED_READ_IN_CREDIT
				}

				return "2"; //REVERSED_READ_IN_DEBIT
			}

			return "1"; //NOT_REVERSED
		}

		/// <summary>
		/// Inverse of GenerateTransactionTypeCode: type 3 keeps the code's direction, type 2 flips
		/// it, and anything else counts as credit.
		/// </summary>
		public static bool GenerateIsCreditFromType4(this string transactionTypeCode, string transactionCode)
		{
			var creditCode = transactionCode != "06" && transactionCode != "46";
			if (transactionTypeCode == "3")
			{
				return creditCode;
			}
			else if (transactionTypeCode == "2")
			{
				return !creditCode;
			}

			return true;
		}

		public static bool GenerateIsCreditFromType3(this string transactionCode)
		{
			var firstDigit = transactionCode[0];
			var thirdDigit = transactionCode[2];

			var isReversed = firstDigit == '0' || firstDigit == '1';
			var isCredit = thirdDigit == '2' || thirdDigit == '8';

			// For example, "002" gives reversed = true and credit = true, so the result is true;
			// "102" gives the same result.
			return isReversed == isCredit;
		}

		public static bool GenerateReversalIndicatorFromType4(this string transactionTypeCode)
		{
			if (transactionTypeCode == "1") //NOT_REVERSED, transactionTypeCode is not a reversal
			{
				return false;
			}

			return true;
		}

		public static string GenerateOrigin(this string bankTransactionCode)
		{
			if (bankTransactionCode == null)
			{
				return "03"; //price, default 
			}

			switch (bankTransactionCode)
			{
				case "CDPT": return "01"; //low order from postal office
				case "DMCT": return "02"; //direct order from a debit / recharge
				case "AUTT": return "03"; //price
				case "ATXN": return "04"; //batch scanning
				default: return "03"; //price, default 
			}
		}

		public static string GenerateBankTransactionCodeFromType4(this string origin)
		{
			if (origin == null)
			{
				return "AUTT"; //price, default 
			}

			switch (origin)
			{
				case "01": return "CDPT"; //low order from postal office
				case "02": return "DMCT"; //direct order from a debit / recharge
				case "03": return "AUTT"; //price
				case "04": return "ATXN"; //batch scanning
				default: return "AUTT"; //price, default 
			}
		}

		private static readonly string DateType3Format = "yyMMdd";
		private static readonly string DateType4Format = "yyyyMMdd";

		public static string Format(this DateTime? date)
		{
			// A null date is written as zeroes, so it round-trips to null through ToType4Date.
			if (date == null)
			{
				return "00000000";
			}

			return date.Value.ToString(V11Extensions.DateType4Format, CultureInfo.InvariantCulture);
		}

		public static decimal ToDecimal(this string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return 0.00m;
			}

			// Values are in cents: "0000001234" becomes 12.34. Blank input gives 0, and
			// non-numeric input throws.
			return decimal.Parse(value, CultureInfo.InvariantCulture) / 100.0m;
		}

		public static DateTime? ToType4Date(this string value)
		{
			// An all-zero date means no date; any other value that is not a valid date throws.
			if (string.IsNullOrWhiteSpace(value) || value == "00000000")
			{
				return null;
			}

			return DateTime.ParseExact(value, V11Extensions.DateType4Format, CultureInfo.InvariantCulture);
		}

		public static DateTime? ToType3Date(this string value)
		{
			if (string.IsNullOrWhiteSpace(value) || value == "000000")
			{
				return null;
			}

			return DateTime.ParseExact(value, V11Extensions.DateType3Format, CultureInfo.InvariantCulture);
		}


	}
}
