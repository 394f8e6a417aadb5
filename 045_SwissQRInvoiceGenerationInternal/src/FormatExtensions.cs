namespace SwissQRInvoice.Generation.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using SwissQRInvoice.Model;
	using System.Linq;

	/// <summary>
	/// Provides function to maximize the usable space in the single text fields by utilizing all available space per line
	/// being close to the receipt specification
	/// </summary>
	internal static class FormatExtensions
	{
		/// <summary>
		/// Formats the given address inline with the swiss qr code standard
		/// </summary>
		/// <returns>
		/// String array with the formated address or empty array when address structure is not filled consistent with the swiss qr code standard
		/// </returns>
		/// <param name="address">Address object from the qr code</param>
		public static string[] Format(this SwissQRInvoiceAddressFields address)
		{
			// A missing address or country code becomes an empty string, so the country prefix is
			// simply left out.
			var countryCode = (address?.CountryCode.Value ?? "").ToUpperInvariant();
			// Domestic addresses get no country prefix, so "CH" and "LI" are blanked.
			if (countryCode == "CH" || countryCode == "LI")
			{
				countryCode = "";
			}

			// Type "S" is a structured address: name, street with house number, then zip and town.
			if (address?.Type.Value == "S")
			{
				var name = address?.Name.Value ?? "";
				var streetName = address?.StreetNameOrAdrLine1.Value ?? "";
				var house = address?.BuildingNumberOrAdrLine2.Value ?? "";
				var zipCode = address?.PostalCode.Value ?? "";
				var town = address?.TownName.Value ?? "";
				// A zip such as "CH-8000" has its prefix cut to "8000" so it is not printed twice.
				if (zipCode.StartsWith("CH-", StringComparison.OrdinalIgnoreCase) ||
					zipCode.StartsWith("LI-", StringComparison.OrdinalIgnoreCase))
				{
					zipCode = zipCode.Substring(3);
				}

				// With country "DE", zip "10115" and town "Berlin" the last line reads "DE-10115
				// Berlin"; empty parts and their link characters are skipped.
				return RemoveEmptyLines(name, ConcatWithLinkChars(new List<string> { streetName, house }, "", " "),
					ConcatWithLinkChars(new List<string> { countryCode, zipCode, town }, "", "-", " "));
			}

			// Type "K" is a combined address whose two address lines are used as given.
			if (address?.Type.Value == "K")
			{
				var name = address?.Name.Value ?? "";
				var link = address?.StreetNameOrAdrLine1.Value ?? "";
				var zipCode = address?.BuildingNumberOrAdrLine2.Value ?? "";

				return RemoveEmptyLines(name, link, ConcatWithLinkChars(new List<string> { countryCode, zipCode }, "", "-"));
			}

			// Any other type, or a null address, yields no lines.
			return Array.Empty<string>();
		}

		/// <summary>
		/// Drops null, empty and whitespace-only lines so that empty fields leave no gaps.
		/// </summary>
		private static string[] RemoveEmptyLines(params string[] lines)
		{
			return lines.Where(line => !string.IsNullOrWhiteSpace(line)).ToArray();
		}

		/// <summary>
		/// Formats a date field of the swiss qr code standard
		/// </summary>
		/// <returns>
		/// String array with the formated date or empty array when date structure is not filled consistent with the swiss qr code standard
		/// </returns>
		public static string[] FormatAsDate(this SwissQRInvoiceField date)
		{
			if (string.IsNullOrWhiteSpace(date.Value))
			{
				return Array.Empty<string>();
			}

			try
			{
				// Values DateTime cannot parse give no line instead of an exception.
				var dateTime = DateTime.Parse(date.Value, CultureInfo.InvariantCulture);
				return new[] { dateTime.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) };
			}
			catch (FormatException)
			{
				return Array.Empty<string>();
			}
		}

		/// <summary>
		/// Formats a long text field of the swiss qr code standard
		/// </summary>
		/// <returns>
		/// String array with the formated long text field or empty array when long text structure is not filled consistent with the swiss qr code standard
		/// </returns>
		public static string[] FormatAsLongText(this SwissQRInvoiceField info)
		{
			if (string.IsNullOrWhiteSpace(info.Value))
			{
				return Array.Empty<string>();
			}

			// Split text in chunks of 45 chars and keep up to 3 of them as receipt lines
			return
				info.Value
					.ChunkBy(45)
					.Take(3)
					.Select(chars => chars.Concat())
					.ToArray();
		}

		/// <summary>
		/// Formats a IBAN field of the swiss qr code standard
		/// </summary>
		/// <returns>
		/// String array with the formated IBAN field or empty array when IBAN structure is not filled consistent with the swiss qr code standard
		/// </returns>
		public static string[] FormatAsIban(this SwissQRInvoiceField iban)
		{
			// "CH4431999123000889012" becomes "CH44 3199 9123 0008 8901 2"; the last group may be
			// shorter.
			if (string.IsNullOrWhiteSpace(iban.Value))
			{
				return Array.Empty<string>();
			}

			// Split text in chunks of 4 chars and concat with whitespaces per receipt line
			return new[]
			{
				iban.Value
					.ToList()
					.ChunkBy(4)
					.Select(chars => chars.Concat())
					.Join(" "),
			};
		}

		/// <summary>
		/// Formats a reference field and type field of the swiss qr code standard
		/// </summary>
		/// <returns>
		/// String array with the formated field or empty array when fields structure is not filled consistent with the swiss qr code standard
		/// </returns>
		public static string[] FormatAsReference(this SwissQRInvoiceField reference, SwissQRInvoiceField referenceType)
		{
			if (string.IsNullOrWhiteSpace(reference.Value) || string.IsNullOrWhiteSpace(referenceType.Value))
			{
				return Array.Empty<string>();
			}

			switch (referenceType.Value)
			{
				// Grouping runs from the end, so a short group lands at the front:
				// "210000000003139471430009017" becomes "21 00000 00003 13947 14300 09017".
				case "QRR":
					// Split text in chunks of 5 chars reversed and output per line reversed
					return new[]
					{
						reference.Value
							.ToList()
							.Reverse<char>()
							.ChunkBy(5)
							.Select(chars => chars.Reverse().Concat())
							.Reverse()
							.Join(" "),
					};
				case "SCOR":
					// Split text in chunks of 4 chars and output it per line with whitespaces
					return new[]
					{
						reference.Value
							.ToList()
							.ChunkBy(4)
							.Select(chars => chars.Concat())
							.Join(" "),
					};
				// Any other reference type, such as "NON", prints no reference.
				default:
					return Array.Empty<string>();
			}
		}

		/// <summary>
		/// Each value pairs with the link at its index, and the first link is never used because
		/// the first non-empty value starts the text; Zip stops at the shorter list, so values
		/// beyond the links are dropped.
		/// </summary>
		private static string ConcatWithLinkChars(IEnumerable<string> values, params string[] links)
		{
			return values.Zip(links, (val, link) => (val, link))
				.Aggregate(
					"",
					(accumulator, item) =>
						string.IsNullOrWhiteSpace(item.val) ? accumulator :
						string.IsNullOrWhiteSpace(accumulator) ? item.val :
						accumulator + item.link + item.val);
		}

		/// <summary>
		/// Null lines are not counted; zero or one lines still take one line's height.
		/// </summary>
		public static int ComputeHeight(this string[] lines, int singleLineHeight, int additionalLineHeight)
		{
			if (lines == null)
			{
				return singleLineHeight;
			}

			var numberOfLines = lines.Where(line => line != null).Count();
			if (numberOfLines <= 1)
			{
				return singleLineHeight;
			}

			// Three lines with heights 9 and 4 give 9 + 2 * 4 = 17.
			return singleLineHeight + ((numberOfLines - 1) * additionalLineHeight);
		}
	}
}
