using System;
using System.Collections.Generic;

namespace Quanotra
{
	/// <summary>
	/// A set of integers built from half-open spans [Begin..End); see <see cref="Range"/>.
	/// </summary>
	public interface IRange : IEquatable<IRange>, IComparable<IRange>
	{
		Inty Begin
		{
			get;
		}

		Inty End
		{
			get;
		}

		Inty ToInt();
		bool Contains(int value);
		IRange Add(IRange other);
		IRange Intersect(IRange other);
		IRange Subtract(IRange other);
	}

	/// <summary>
	/// A range made of one span (or the empty range).
	/// </summary>
	public interface IRangeElement : IRange
	{
	}

	/// <summary>
	/// The shared empty and infinite ranges, which combine with any other range by themselves.
	/// </summary>
	public interface IRangeSingular : IRange
	{
	}

	public static partial class Range
	{
		/// <summary>
		/// A range that is a sequence of spans: a single span or a set of disjoint spans.
		/// </summary>
		private interface IRangeRegular : IRange, IEnumerable<IRangeItem>
		{
		}
	}
}
