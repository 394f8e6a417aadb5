namespace Quanotra.Bacchus
{
	public enum AccountingEntryLineOperation
	{
		Debit,
		Credit,
	}

	public sealed record EntryVatDetails(string Code, decimal Rate, decimal Amount);

	/// <summary>
	/// One booking of an entry: the account, which side, the amount and its accounting details.
	/// </summary>
	public sealed record AccountingEntryLine(AccountId Account, AccountingEntryLineOperation Operation, string Label, EntryAmount Amount, EntryVatDetails VatDetails = null, string AnalyticCode = null, string GroupNumber = null, string ImputationPeriod = null);
}
