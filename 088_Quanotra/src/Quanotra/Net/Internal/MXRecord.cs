/*
 * Holds a mail-exchange preference and host name, comparable by ascending preference then ordinal
 * host name, with a readable text form.
 */
namespace Quanotra.Net.Internal;
using System;

public readonly record struct MXRecord (int Preference = -1, string? Exchange = null)
{
	public static readonly Comparison<MXRecord> Comparison = CompareRecords;
	
	private static int CompareRecords(MXRecord a, MXRecord b)
	{
		if (a.Preference < b.Preference)
		{
			return -1;
		}

		if (a.Preference > b.Preference)
		{
			return 1;
		}

		// Equal preferences fall back to an ordinal name comparison, where a null Exchange sorts
		// before any non-null one.
		return string.CompareOrdinal(a.Exchange, b.Exchange);
	}
	
	#region Methods
	public override string ToString()
	{
		return string.Format("Preference: {0} Exchange: {1}", Preference, Exchange ?? "<null>");
	}
	
	#endregion
}
