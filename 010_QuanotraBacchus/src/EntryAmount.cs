using System.Globalization;
using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// An amount in the main currency, or in Currency when one is given; OriginalAmount and
	/// OriginalCurrency keep the foreign amount a main-currency amount was converted from.
	/// Written "amount", "amount currency" or "amount originalAmount originalCurrency".
	/// </summary>
	[JsonConverter(typeof(EntryAmountTextConverter))]
	public readonly record struct EntryAmount
	{
		public EntryAmount(decimal value)
		{
			this.Value = value;
		}

		public EntryAmount(decimal value, string currency)
		{
			this.Value = value;
			this.Currency = currency;
		}

		public EntryAmount(decimal value, decimal originalAmount, string originalCurrency)
		{
			this.Value = value;
			this.OriginalAmount = originalAmount;
			this.OriginalCurrency = originalCurrency;
		}

		public decimal Value { get; }

		public string Currency { get; }

		public decimal? OriginalAmount { get; }

		public string OriginalCurrency { get; }

		public override string ToString()
		{
			var value = this.Value.ToString(CultureInfo.InvariantCulture);

			if (this.OriginalAmount.HasValue)
			{
				return value + " " + this.OriginalAmount.Value.ToString(CultureInfo.InvariantCulture) + " " + this.OriginalCurrency;
			}

			return string.IsNullOrEmpty(this.Currency) ? value : value + " " + this.Currency;
		}

		public static EntryAmount Parse(string text)
		{
			var parts = text.Split(' ');
			var value = decimal.Parse(parts[0], CultureInfo.InvariantCulture);

			switch (parts.Length)
			{
				case 1: return new EntryAmount(value);
				case 2: return new EntryAmount(value, parts[1]);
				default: return new EntryAmount(value, decimal.Parse(parts[1], CultureInfo.InvariantCulture), parts[2]);
			}
		}
	}
}
