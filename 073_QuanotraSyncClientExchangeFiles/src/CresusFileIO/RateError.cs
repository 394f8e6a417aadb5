/*
 * Holds a year, month, old rate, new rate and Iso value as plain strings, unchanged; nothing here
 * parses or checks them.
 */
namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public class RateError
	{
		public RateError(string year, string month, string oldRate, string newRate, string iso)
		{
			this.Year = year;
			this.Month = month;
			this.OldRate = oldRate;
			this.NewRate = newRate;
			this.Iso = iso;
		}

		public string Year { get; }

		public string Month { get; }

		public string OldRate { get; }

		public string NewRate { get; }

		public string Iso { get; }
	}
}
