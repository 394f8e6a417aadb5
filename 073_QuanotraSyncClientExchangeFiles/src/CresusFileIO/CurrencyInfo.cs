/*
 * Immutable currency description with value equality: two instances are equal when Iso, Unit and
 * Country match and every Months element matches in order.
 */
using System;
using System.Linq;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public class CurrencyInfo : IEquatable<CurrencyInfo>
	{
		public CurrencyInfo(string iso, string unit, string[] months, string country)
		{
			this.Iso = iso;
			this.Unit = unit;
			this.Months = months;
			this.Country = country;
		}

		public string Iso { get; }
		public string Unit { get; }
		public string[] Months { get; }
		public string Country { get; }

		public bool Equals(CurrencyInfo other)
		{
			if (other == this) return true;
			if (other == null) return false;
			
			return this.Iso.Equals(other.Iso)
			       && this.Unit.Equals(other.Unit)
			       && this.Months.SequenceEqual(other.Months)
			       && this.Country.Equals(other.Country);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as CurrencyInfo);
		}
		
		public override  int GetHashCode()
		{
			// Months is left out of the hash, which stays consistent with Equals because equal
			// instances still share Iso, Unit and Country.
			return this.Iso.GetHashCode() ^ this.Unit.GetHashCode() ^ this.Country.GetHashCode();
		}
	}
}
