using System.Threading;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Hands out the exchange numbers of one file; NextEntryId is the number given out next.
	/// </summary>
	public sealed class AccountingExchangeInfo
	{
		public AccountingExchangeInfo(uint nextEntryId)
		{
			this.nextEntryId = nextEntryId;
		}

		public uint NextEntryId => this.nextEntryId;

		public uint GetNewEntryId()
		{
			return Interlocked.Increment(ref this.nextEntryId) - 1;
		}

		private uint nextEntryId;
	}
}
