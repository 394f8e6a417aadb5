/*
 * Models sets of integers as half-open intervals [Begin..End) on Inty values, using separate types
 * for single values, one-sided rays, the whole line, the empty set and unions of disjoint pieces.
 * Text is split on commas, and each piece is built through CreateElement, which picks the
 * narrowest type for a begin/end pair. Union, intersection and subtraction break their operands
 * into interval items, combine the items pairwise, and rebuild one range through MergeItemsArray
 * and ToRange. The empty and infinite ranges are single shared instances tested by reference, and
 * these singular ranges decide the result of operations on behalf of their partner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra
{
	public static partial class Range
	{
		/// <summary>
		/// A null input yields null, which the helpers below treat as a wildcard printed as "*";
		/// blank input yields the whole line. For "1..3, 5" the pieces [1..3) and 5 are parsed and
		/// merged into a set. A single piece is returned as parsed, so "3..3" gives the empty
		/// range.
		/// </summary>
		public static IRange Parse(string value)
		{
			if (value == null)
			{
				return null;
			}

			if (string.IsNullOrWhiteSpace(value))
			{
				return Infinity;
			}

			string[] valueItems = value.Trim().Split(',');
			return valueItems.Length > 1
				? ParseElements(valueItems).MergeElements()
				: ParseElement(valueItems[0]);
		}

		/// <summary>
		/// Builds a one-value range. Inty.MaxValue gives a left-bounded range starting there
		/// instead of a single value, and either infinity throws.
		/// </summary>
		public static IRange Create(Inty value)
		{
			if (value.IsInfinity)
			{
				throw new ArgumentOutOfRangeException();
			}

			return value == Inty.MaxValue
				? new LeftBounded(value)
				: (IRangeElement)new Degenerated(value);
		}

		public static IRange Create(Inty begin, Inty end)
		{
			return CreateElement(begin, end);
		}

		public static IRange Create(params IRange[] ranges)
		{
			return Create(ranges.AsEnumerable());
		}

		/// <summary>
		/// Union of all the given ranges; no ranges, or only empty ones, give Empty.
		/// </summary>
		public static IRange Create(this IEnumerable<IRange> ranges)
		{
			return ranges.MergeRanges();
		}

		/// <summary>
		/// Folds from the right, so [0..10), [2..8), [5..20) gives [0..10) ∩ ([2..8) ∩ [5..20)) =
		/// [5..8). An empty sequence yields Empty, not Infinity.
		/// </summary>
		public static IRange Intersect(this IEnumerable<IRange> ranges)
		{
			var range = ranges.FirstOrDefault();
			if (range == null)
			{
				return Empty;
			}

			var items = ranges.Skip(1);
			if (items.Any())
			{
				return range.Intersect(Range.Intersect(items));
			}

			return range;
		}

		public static IRange Infinity
		{
			get
			{
				return infinity;
			}
		}

		public static IRange Empty
		{
			get
			{
				return empty;
			}
		}

		/// <summary>
		/// Reference checks: only the shared instances count, and the shown code creates no other
		/// EmptyRange or InfinityRange.
		/// </summary>
		public static bool IsEmpty(this IRange value)
		{
			return object.ReferenceEquals(Empty, value);
		}

		public static bool IsInfinite(this IRange value)
		{
			return object.ReferenceEquals(Infinity, value);
		}

		/// <summary>
		/// null stands for the wildcard that Parse returns for null text.
		/// </summary>
		public static bool IsWildcard(this IRange value)
		{
			return value == null;
		}

		public static bool IsBounded(this IRange value)
		{
			return value is Bounded;
		}

		public static bool IsLeftBounded(this IRange value)
		{
			return value is LeftBounded;
		}

		public static bool IsRightBounded(this IRange value)
		{
			return value is RightBounded;
		}

		public static bool IsDegenerated(this IRange value)
		{
			return value is Degenerated;
		}

		public static bool IsSet(this IRange value)
		{
			return value is Set;
		}

		public static string ToStringSafe(this IRange value)
		{
			return value != null
				? value.ToString()
				: @"*";
		}

		public static int GetHashCodeSafe(this IRange value)
		{
			return value != null
				? value.GetHashCode()
				: 0x0;
		}

		/// <summary>
		/// Picks the narrowest type for the half-open pair: (3,3) gives empty, (3,4) Degenerated 3,
		/// (3,7) Bounded [3..7), (-oo,5) RightBounded, (5,+oo) LeftBounded, and (-oo,+oo) the
		/// shared infinity. Equal bounds that are infinite throw.
		/// </summary>
		static IRangeElement CreateElement(Inty begin, Inty end)
		{
			if (end < begin)
			{
				throw new ArgumentOutOfRangeException(@"end should be >= begin");
			}

			if (begin == end)
			{
				if (begin.IsInfinity)
				{
					throw new ArgumentOutOfRangeException();
				}

				return empty;
			}

			if (begin.IsNegativeInfinity)
			{
				return end.IsPositiveInfinity
					? infinity
					: (IRangeElement)new RightBounded(end);
			}

			return end.IsPositiveInfinity
				? new LeftBounded(begin)
				: begin == end - 1
					? new Degenerated(begin)
					: (IRangeElement)new Bounded(begin, end);
		}

		static IRangeElement[] ParseElements(string[] valueItems)
		{
			return valueItems.Select(valueItem => ParseElement(valueItem)).ToArray();
		}

		/// <summary>
		/// A piece containing ".." takes its bounds from the text on either side, an empty side
		/// meaning the matching infinity, so "..5" is RightBounded 5 and "2.." is LeftBounded 2;
		/// only the first two parts of the split are read. A piece without ".." is one value.
		/// int.Parse throws FormatException on non-numeric text.
		/// </summary>
		static IRangeElement ParseElement(string value)
		{
			value = value.Trim();
			if (string.IsNullOrEmpty(value))
			{
				// An empty piece, as in "1,,3", becomes null; MergeItemsArray skips nulls and
				// drops them.
				return null;
			}

			var valueItems = value.Split(new[] { ".." }, StringSplitOptions.None);

			if (valueItems.Length > 1)
			{
				var begin = ParseValue(valueItems[0]);
				var end = ParseValue(valueItems[1]);

				// Missing bounds become infinities, so CreateElement returns a ray or the whole
				// line.
				var beginInt = begin.HasValue ? new Inty(begin.Value) : Inty.NegativeInfinity;
				var endInt = end.HasValue ? new Inty(end.Value) : Inty.PositiveInfinity;

				return CreateElement(beginInt, endInt);
			}
			else
			{
				var valueInt = int.Parse(valueItems[0].Trim());
				return new Degenerated(valueInt);
			}
		}

		/// <summary>
		/// Text that is empty after trimming means no bound, returned as null.
		/// </summary>
		static int? ParseValue(string value)
		{
			value = value.Trim();
			return string.IsNullOrEmpty(value) ? default(int?) : int.Parse(value);
		}

		/// <summary>
		/// Drops the shared empty instance; nulls pass through.
		/// </summary>
		static IEnumerable<IRange> NonEmpty(this IEnumerable<IRange> source)
		{
			return source.Where(item => !IsEmpty(item));
		}

		/// <summary>
		/// Filtering out the empty range first lets the cast succeed, since EmptyRange is not an
		/// IRangeItem. Nulls also pass and are removed later by MergeItemsArray.
		/// </summary>
		static IEnumerable<IRangeItem> NonEmpty(this IEnumerable<IRangeElement> source)
		{
			return source.Where(item => !IsEmpty(item)).Cast<IRangeItem>();
		}

		static IEnumerable<IRangeElement> NonNull(this IEnumerable<IRangeElement> source)
		{
			return source.Where(item => item != null);
		}

		/// <summary>
		/// Zero elements give Empty, one is returned as it is, and more become a Set, so a Set
		/// built here always holds at least two items.
		/// </summary>
		static IRange ToRange(this IRangeElement[] elements)
		{
			if (elements.Length == 0)
			{
				return Empty;
			}

			if (elements.Length == 1)
			{
				return elements[0];
			}

			return new Set(elements.Cast<IRangeItem>().ToArray());
		}
		
		static IRange MergeRanges(this IEnumerable<IRange> ranges)
		{
			ranges = ranges.NonEmpty();
			
			if (!ranges.Any())
			{
				return Empty;
			}

			if (ranges.Contains(Infinity))
			{
				// If one of the ranges is infinity, then the final result is infinity
				return Infinity;
			}

			// Each regular range enumerates its interval items (an item yields itself, a set
			// yields its members), so [1..3) and a set {5, [7..9)} flatten into three items to
			// merge.
			return ranges.Cast<IRangeRegular>().SelectMany(range => (IEnumerable<IRangeItem>)range).MergeItems();
		}
		
		/// <summary>
		/// Used after parsing and intersecting, where elements may be null or the empty range; a
		/// whole-line element short-circuits the merge.
		/// </summary>
		static IRange MergeElements(this IEnumerable<IRangeElement> elements)
		{
			var items = elements.NonEmpty();

			if (items.Contains(Infinity))
			{
// If one of the ranges is infinity, then the final result is infinity
				return Infinity;
			}
			
			return items.MergeItems();
		}

		static IRange MergeItems(this IEnumerable<IRangeItem> items)
		{
			return items.ToArray().MergeItemsArray().ToRange();
		}

		/// <summary>
		/// Merges in place in one pairwise pass. When items i and j overlap or touch, slot i is
		/// cleared and slot j takes their union, which is compared again with later items when the
		/// outer loop reaches j. For [1..3), [7..9), [3..5), the first and third merge into [1..5)
		/// at index 2, leaving [7..9) and [1..5) in that order. A union equal to the whole line is
		/// returned at once.
		/// </summary>
		static IRangeElement[] MergeItemsArray(this IRangeItem[] items)
		{
			var count = 0;
			
			for (var i = 0; i < items.Length - 1; i++)
			{
				var a = items[i];
				if (a == null)
				{
					continue;
				}

				for (var j = i + 1; j < items.Length; j++)
				{
					var b = items[j];
					if (b == null)
					{
						continue;
					}

					// AddItem gives one element for overlapping or adjacent items and two for
					// disjoint ones.
					var result = a.AddItem(b).ToArray();
					if (result.Length != 1)
					{
						// No support for incremental merge
						continue;
					}

					var element = result[0];
					if (IsInfinite(element))
					{
						return result;
					}

					// The local a still holds the unmerged item, so the inner loop keeps comparing
					// it with later slots, and each slot it touches also receives a union with it.
					items[i] = null;
					items[j] = element as IRangeItem;
					count++;
				}
			}

			// The array is copied only when it holds a null; otherwise the caller's array is
			// returned unchanged.
			return count != 0 || items.Contains(null)
				? items.NonNull().ToArray()
				: items;
		}
		
		/// <summary>
		/// Intersects source with each item and drops the null results from items that do not
		/// overlap it.
		/// </summary>
		static IEnumerable<IRangeElement> IntersectItems(
			this IRangeItem source,
			IEnumerable<IRangeItem> items)
		{
			return items.Select(item => source.IntersectItem(item)).NonNull();
		}
		
		/// <summary>
		/// Removes the items one at a time, recursing on each piece left over. [0..10) minus 2 and
		/// 5 first splits into [0..2) and [3..10), then [3..10) minus 5 gives [3..5) and [6..10).
		/// With no items, the source is returned unchanged.
		/// </summary>
		static IEnumerable<IRangeElement> SubtractItems(
			this IRangeItem source,
			IEnumerable<IRangeItem> items)
		{
			var items2 = items;
			
			foreach (var currentItem in items2.Any() ? source.SubtractItem(items2.First()).NonEmpty() : new[] { source })
			{
				// items is rebound to everything after the first item, for each remaining piece.
				items    = items2.Skip(1);
				var item = currentItem;
				
				if (items.Any())
				{
					var results = item.SubtractItems(items);
					
					foreach (var result in results)
					{
						yield return result;
					}
				}
				else
				{
					yield return item;
				}
			}
		}
		
		#region Type Definitions
		
		#region IRangeItem Interface

		/// <summary>
		/// A single interval that combines with another interval; each operation returns loose
		/// elements rather than a full range, so callers can merge them.
		/// </summary>
		private interface IRangeItem : IRangeElement, IRangeRegular
		{
			IEnumerable<IRangeElement> AddItem(IRangeItem other);
			IEnumerable<IRangeElement> SubtractItem(IRangeItem other);
			IRangeElement IntersectItem(IRangeItem other);
		}

		#endregion

		#region Item Class

		/// <summary>
		/// Base for every single-interval range, which enumerates only itself; Begin is included
		/// and End excluded.
		/// </summary>
		abstract class Item : IRangeItem
		{
			public abstract Inty Begin
			{
				get;
			}

			public abstract Inty End
			{
				get;
			}

			public virtual Inty ToInt()
			{
				throw new NotSupportedException();
			}

			public virtual bool Contains(int value)
			{
				return Begin <= value && value < End;
			}

			/// <summary>
			/// A singular partner (empty or infinite) decides the result itself; otherwise the
			/// items of both sides are merged.
			/// </summary>
			public virtual IRange Add(IRange other)
			{
				if (other is IRangeSingular)
				{
					return other.Add(this);
				}

				return Enumerable.Concat(this, other as IRangeRegular).MergeItems();
			}

			public virtual IRange Intersect(IRange other)
			{
				if (other is IRangeSingular)
				{
					return other.Intersect(this);
				}

				return IntersectItems(this, other as IRangeRegular).MergeElements();
			}

			/// <summary>
			/// An equal or infinite subtrahend leaves nothing, and an empty one leaves this item.
			/// </summary>
			public virtual IRange Subtract(IRange other)
			{
				if (this.Equals(other) || other.IsInfinite())
				{
					return Empty;
				}

				if (other.IsEmpty())
				{
					return this;
				}

				return SubtractItems(this, other as IRangeRegular).ToArray().ToRange();
			}
			
			/// <summary>
			/// Empty sorts below everything, a set is compared through its greatest item, and two
			/// items are ordered by CompareItem.
			/// </summary>
			public int CompareTo(IRange other)
			{
				if (this.Equals(other))
				{
					return 0;
				}

				if (other.IsEmpty())
				{
					return 1;
				}

				if (other.IsSet())
				{
					other = (other as Set).Max();
					return this.CompareTo(other);
				}

				return this.CompareItem(other as IRangeItem);
			}

			public override string ToString()
			{
				return string.Format(@"[{0}..{1})", Begin, End);
			}

			public override int GetHashCode()
			{
				return Begin.GetHashCode() ^ End.GetHashCode();
			}
			
			public sealed override bool Equals(object obj)
			{
				return this.Equals(obj as IRange);
			}

			/// <summary>
			/// Empty and sets compare through their own Equals, which accepts only the same
			/// instance or another set, so an item never equals them; other ranges match on both
			/// bounds.
			/// </summary>
			public virtual bool Equals(IRange other)
			{
				if (other == null)
				{
					return false;
				}
				else if (other.IsEmpty() || other.IsSet())
				{
					return other.Equals(this);
				}
				else
				{
					return this.Begin == other.Begin && this.End == other.End;
				}
			}

			public IEnumerator<IRangeItem> GetEnumerator()
			{
				return this.ToEnumerable().GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			/// <summary>
			/// The test is strict, so touching items such as [1..3) and [3..5) merge into [1..5);
			/// only a gap keeps both.
			/// </summary>
			public IEnumerable<IRangeElement> AddItem(IRangeItem other)
			{
				//	[x] [y] = [x] [y] si disjointes
				//	[x [y] = [x..y]
				//	[y x] = [y..x]

				if ((other.Begin > this.End) || (this.Begin > other.End))
				{
					yield return this;
					yield return other;
				}
				else
				{
					int beg = Math.Min(this.Begin, other.Begin);
					int end = Math.Max(this.End, other.End);
					yield return CreateElement(beg, end);
				}
			}

			/// <summary>
			/// Overlap needs strict inequalities, so touching items such as [1..3) and [3..5) yield
			/// null, while [1..5) with [3..8) gives [3..5).
			/// </summary>
			public IRangeElement IntersectItem(IRangeItem other)
			{
				//	[x y [ ] z]
				//	[x [ y] z]
				//	[x [y ] z]
				//	[x [ y z ]]
				//	[x y z [ ] ]

				if ((other.Begin < this.End) && (this.Begin < other.End))
				{
					int beg = Math.Max(this.Begin, other.Begin);
					int end = Math.Min(this.End, other.End);

					return CreateElement(beg, end);
				}

				return null;
			}

			/// <summary>
			/// Yields the parts of this item lying outside other: [0..10) minus [3..5) gives [0..3)
			/// and [5..10), minus [5..12) gives [0..5), and minus [-2..4) gives [4..10). When other
			/// covers this item, nothing is yielded.
			/// </summary>
			public IEnumerable<IRangeElement> SubtractItem(IRangeItem other)
			{
				//	[x[y]]
				//	[[x]y]

				if ((other.Begin >= this.End) || (this.Begin >= other.End))
				{
					yield return this;
				}
				else if (other.Begin > this.Begin)
				{
					if (other.End < this.End)
					{
						yield return CreateElement(this.Begin, other.Begin);
						yield return CreateElement(other.End, this.End);
					}
					else
					{
						yield return CreateElement(Math.Min(this.Begin, other.Begin), other.Begin);
					}
				}
				else if (other.End < this.End)
				{
					yield return CreateElement(Math.Max(this.Begin, other.End), this.End);
				}
			}

			/// <summary>
			/// Orders by End, then by Begin, so [0..5) sorts before [2..5) and after [3..4).
			/// </summary>
			private int CompareItem(IRangeItem other)
			{
				if (this.End > other.End)
				{
					return 1;
				}

				if (this.End == other.End)
				{
					if (this.Begin > other.Begin)
					{
						return 1;
					}

					if (this.Begin == other.Begin)
					{
						return 0;
					}
				}

				return -1;
			}
		}

		#endregion
		
		#region Bounded Class

		/// <summary>
		/// A finite interval holding at least two values; one value belongs to Degenerated, so end
		/// must exceed begin + 1.
		/// </summary>
		sealed class Bounded : Item
		{
			public Bounded(Inty begin, Inty end)
			{
				if (begin.IsInfinity || end.IsInfinity || (end <= begin + 1))
				{
					throw new ArgumentOutOfRangeException();
				}

				this.begin = begin;
				this.end = end;
			}

			public override Inty Begin
			{
				get
				{
					return this.begin;
				}
			}

			public override Inty End
			{
				get
				{
					return this.end;
				}
			}

			readonly Inty begin;
			readonly Inty end;
		}

		#endregion
		
		#region Degenerated Class

		/// <summary>
		/// A single value; End is value + 1 so the interval logic in Item still applies.
		/// </summary>
		sealed class Degenerated : Item
		{
			public Degenerated(Inty value)
			{
				if (value.IsInfinity)
				{
					throw new ArgumentOutOfRangeException();
				}

				this.value = value;
			}

			public override Inty Begin
			{
				get
				{
					return this.value;
				}
			}

			public override Inty End
			{
				get
				{
					return this.value + 1;
				}
			}

			public override Inty ToInt()
			{
				return this.value;
			}

			public override bool Contains(int value)
			{
				return this.value == value;
			}

			public override string ToString()
			{
				return value.ToString();
			}

			public override int GetHashCode()
			{
				return value.GetHashCode();
			}
			
			/// <summary>
			/// Only another Degenerated with the same value matches.
			/// </summary>
			public override bool Equals(IRange other)
			{
				var item = other as Degenerated;
				return item != null
					&& this.value == item.value;
			}

			readonly Inty value;
		}

		#endregion
		
		#region EmptyRange Class

		/// <summary>
		/// The empty set: it has no bounds, adding returns the other range, intersecting and
		/// subtracting return itself, and it sorts below any other range.
		/// </summary>
		sealed class EmptyRange : IRangeElement, IRangeSingular
		{
			public Inty Begin
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			public Inty End
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			public Inty ToInt()
			{
				throw new NotSupportedException();
			}

			public bool Contains(int value)
			{
				return false;
			}

			public IRange Add(IRange other)
			{
				return other;
			}

			public IRange Intersect(IRange other)
			{
				return this;
			}

			public IRange Subtract(IRange other)
			{
				return this;
			}
			
			public int CompareTo(IRange other)
			{
				return this.Equals(other) ? 0 : -1;
			}

			public override string ToString()
			{
				return @"{}";
			}

			public bool Equals(IRange other)
			{
				return object.ReferenceEquals(this, other);
			}
		}

		#endregion
		
		#region InfinityRange Class

		/// <summary>
		/// The whole integer line, shared through the infinity field; adding absorbs the other
		/// range and intersecting returns the other range unchanged. Subtract is inherited from
		/// Item.
		/// </summary>
		sealed class InfinityRange : Item, IRangeSingular
		{
			public override Inty Begin
			{
				get
				{
					return Inty.NegativeInfinity;
				}
			}

			public override Inty End
			{
				get
				{
					return Inty.PositiveInfinity;
				}
			}

			public override Inty ToInt()
			{
				throw new NotSupportedException();
			}

			public override bool Contains(int value)
			{
				return true;
			}

			public override IRange Add(IRange other)
			{
				return this;
			}

			public override IRange Intersect(IRange other)
			{
				return other;
			}

			public override string ToString()
			{
				return @"(-oo, oo)";
			}

			public override bool Equals(IRange other)
			{
				return object.ReferenceEquals(this, other);
			}
		}

		#endregion
		
		#region LeftBounded Class

		/// <summary>
		/// Values from begin upward, with no upper bound.
		/// </summary>
		sealed class LeftBounded : Item, IEquatable<IRange>
		{
			public LeftBounded(Inty begin)
			{
				if (begin.IsInfinity)
				{
					throw new ArgumentOutOfRangeException();
				}

				this.begin = begin;
			}

			public override Inty Begin
			{
				get
				{
					return this.begin;
				}
			}

			public override Inty End
			{
				get
				{
					return Inty.PositiveInfinity;
				}
			}

			public override bool Contains(int value)
			{
				return value >= this.begin;
			}

			public override string ToString()
			{
				return string.Format(@"[{0}..oo)", begin);
			}

			public override int GetHashCode()
			{
				return begin.GetHashCode();
			}

			public override bool Equals(IRange other)
			{
				var item = other as LeftBounded;
				return item != null
					&& this.begin == item.begin;
			}

			readonly Inty begin;
		}

		#endregion
		
		#region RightBounded Class

		/// <summary>
		/// Values below end, with no lower bound.
		/// </summary>
		sealed class RightBounded : Item
		{
			public RightBounded(Inty end)
			{
				if (end.IsInfinity)
				{
					throw new ArgumentOutOfRangeException();
				}

				this.end = end;
			}

			public override Inty Begin
			{
				get
				{
					return Inty.NegativeInfinity;
				}
			}

			public override Inty End
			{
				get
				{
					return this.end;
				}
			}

			public override bool Contains(int value)
			{
				return value < this.end;
			}

			public override string ToString()
			{
				return string.Format(@"(-oo..{0})", end);
			}

			public override int GetHashCode()
			{
				return end.GetHashCode();
			}

			public override bool Equals(IRange other)
			{
				var item = other as RightBounded;
				return item != null
					&& this.end == item.end;
			}

			readonly Inty end;
		}

		#endregion
		
		#region Set Class

		/// <summary>
		/// A union of interval items as built by ToRange; it has no single Begin or End, so those
		/// throw.
		/// </summary>
		class Set : IRangeRegular
		{
			public Set(IRangeItem[] items)
			{
				this.items = items;
			}

			public Inty Begin
			{
				get
				{
					throw new InvalidOperationException();
				}
			}

			public Inty End
			{
				get
				{
					throw new InvalidOperationException();
				}
			}

			public Inty ToInt()
			{
				throw new NotSupportedException();
			}

			public bool Contains(int value)
			{
				return this.items.Any(item => item.Contains(value));
			}

			public IRange Add(IRange other)
			{
				if (other is IRangeSingular)
				{
					return other.Add(this);
				}

				return Enumerable.Concat(this, other as IRangeRegular).MergeItems();
			}

			/// <summary>
			/// Other is removed from each item on its own, and the pieces are merged back into one
			/// range.
			/// </summary>
			public IRange Subtract(IRange other)
			{
				if (this.Equals(other) || other.IsInfinite())
				{
					return Empty;
				}
				else if (other.IsEmpty())
				{
					return this;
				}

				return this.Select(item => item.Subtract(other)).MergeRanges();
			}

			/// <summary>
			/// Intersects every item here with every item of other, so {[0..3), [5..9)} with [2..6)
			/// gives the values 2 and 5.
			/// </summary>
			public IRange Intersect(IRange other)
			{
				if (other is IRangeSingular)
				{
					return other.Intersect(this);
				}

				return this.SelectMany(item => IntersectItems(item, other as IRangeRegular)).MergeElements();
			}

			public override string ToString()
			{
				return string.Join(@", ", this.items.Select(item => item.ToString()));
			}

			/// <summary>
			/// The XOR of the items ignores their order, as Equals does.
			/// </summary>
			public override int GetHashCode()
			{
				return this.items.Aggregate(0x0, (acc, range) => acc ^ range.GetHashCode());
			}
			
			public override bool Equals(object obj)
			{
				return this.Equals(obj as IRange);
			}

			/// <summary>
			/// Sets match when their lengths agree and every item here has exactly one equal item
			/// in other, in any order; SingleOrDefault throws if it finds more than one.
			/// </summary>
			public bool Equals(IRange other)
			{
				var item = other as Set;
				if (item != null && this.items.Length == item.items.Length)
				{
					foreach (var value in this.items)
					{
						var otherValue = item.items.SingleOrDefault(otherItem => value.Equals(otherItem));
						if (otherValue == null)
						{
							return false;
						}
					}

					return true;
				}

				return false;
			}
			
			/// <summary>
			/// Unequal sets are ordered by their greatest item.
			/// </summary>
			public int CompareTo(IRange other)
			{
				if (this.Equals(other))
				{
					return 0;
				}

				return this.Max().CompareTo(other);
			}
			
			public IEnumerator<IRangeItem> GetEnumerator()
			{
				return this.items.AsEnumerable().GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
			
			readonly IRangeItem[] items;
		}
		
		#endregion
		
		/// <summary>
		/// Shared instances; IsEmpty and IsInfinite compare by reference against these.
		/// </summary>
		static readonly IRangeElement infinity = new InfinityRange();
		static readonly IRangeElement empty    = new EmptyRange();

		#endregion
	}
}
