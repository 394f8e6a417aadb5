// Stand-in for SinKien.IBAN4Net (not served): the IbanUtils and BicUtils calls 026 makes, handed on to the IbanNet package.
using System;
using System.Text.RegularExpressions;
using IbanNet;
using IbanNet.Registry;

namespace SinKien.IBAN4Net
{
	public class IbanFormatException : FormatException
	{
		public IbanFormatException(string message) : base(message) { }
	}

	public class BicFormatException : FormatException
	{
		public BicFormatException(string message) : base(message) { }
	}

	public static class IbanUtils
	{
		private static readonly IbanValidator Validator = new IbanValidator();

		/// <summary>Throws IbanFormatException when the IBAN is not valid.</summary>
		public static void Validate(string iban)
		{
			var result = Validator.Validate(iban);
			if (!result.IsValid)
			{
				throw new IbanFormatException(result.Error?.ErrorMessage ?? "Invalid IBAN");
			}
		}

		public static string GetBankCode(string iban)
		{
			Validate(iban);
			return new IbanParser(IbanRegistry.Default).Parse(iban).BankIdentifier;
		}
	}

	public static class BicUtils
	{
		private static readonly Regex Pattern = new Regex("^[A-Z]{4}([A-Z]{2})[A-Z0-9]{2}([A-Z0-9]{3})?$");

		/// <summary>Throws BicFormatException unless the BIC has 8 or 11 characters: bank, known country, location, optional branch.</summary>
		public static void ValidateBIC(string bic)
		{
			var match = bic == null ? null : Pattern.Match(bic);
			if (match == null || !match.Success)
			{
				throw new BicFormatException($"Invalid BIC format: {bic}");
			}
			if (!IsCountry(match.Groups[1].Value))
			{
				throw new BicFormatException($"Invalid BIC country: {bic}");
			}
		}

		private static bool IsCountry(string code)
		{
			if (IbanRegistry.Default.TryGetValue(code, out _))
			{
				return true;
			}
			try
			{
				return new System.Globalization.RegionInfo(code).TwoLetterISORegionName == code;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
	}
}
