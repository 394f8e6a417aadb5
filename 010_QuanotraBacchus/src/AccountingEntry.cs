/*
 * Holds one accounting entry and its lines. The params constructor draws a fresh EntryId, while
 * the other keeps the id it is given. Lines are copied into an immutable list, so later changes to
 * the passed collection don't reach the entry. ContentEqual compares two entries while ignoring
 * their ids.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// An accounting entry made from one source (its correlation id), with its lines.
	/// </summary>
	public sealed class AccountingEntry
	{
		public AccountingEntry(EntryDate date, string pieceNumber, CorrelationId sourceCorrelationId, params AccountingEntryLine[] lines)
			: this(EntryId.NewId(), date, pieceNumber, sourceCorrelationId, lines)
		{
		}

		public AccountingEntry(EntryId entryId, EntryDate date, string pieceNumber, CorrelationId sourceCorrelationId, IEnumerable<AccountingEntryLine> lines)
		{
			this.EntryId = entryId;
			this.Date = date;
			this.PieceNumber = pieceNumber;
			this.SourceCorrelationId = sourceCorrelationId;
			this.Lines = lines.ToImmutableList();
		}

		public EntryId EntryId { get; }

		public EntryDate Date { get; }

		public string PieceNumber { get; }

		public CorrelationId SourceCorrelationId { get; }

		public IReadOnlyList<AccountingEntryLine> Lines { get; }

		/// <summary>
		/// Compares everything but the entry id.
		/// </summary>
		public static bool ContentEqual(AccountingEntry a, AccountingEntry b)
		{
			// SequenceEqual compares lines in order using record value equality, so the same lines
			// in a different order count as different. A null argument throws.
			return a.Date == b.Date
				&& a.PieceNumber == b.PieceNumber
				&& a.SourceCorrelationId == b.SourceCorrelationId
				&& a.Lines.SequenceEqual(b.Lines);
		}
	}
}
