/*
 * Checks Range parsing and set operations on spans that include their start and exclude their end,
 * so "..5" holds 4 but not 5.
 */
using Xunit;

namespace Quanotra.Tests
{
	public class RangeTests
	{
		[Fact]
		public void ParseMergesTouchingSpans()
		{
			// The spans 1..3, 3..5 and 5..7 touch end to start, so they merge into the single span
			// 1..7.
			Assert.Equal (Range.Parse ("1..7"), Range.Parse ("1..3, 5..7, 3..5"));
			Assert.True (Range.Parse ("..5").Contains (4));
			Assert.False (Range.Parse ("..5").Contains (5));
			// ..2 and 2.. together cover every value, so the result is the shared Infinity
			// instance.
			Assert.Same (Range.Infinity, Range.Parse ("1..3, ..2, 2.."));
		}

		[Fact]
		public void SetOperations()
		{
			Assert.Equal ("[1..4), [6..10)", Range.Parse ("1..10").Subtract (Range.Parse ("4..6")).ToString ());
			Assert.Equal (Range.Parse ("4..6"), Range.Parse ("1..6").Intersect (Range.Parse ("4..")));
			Assert.Same (Range.Empty, Range.Parse ("1..3").Intersect (Range.Parse ("5")));
			Assert.Equal (Range.Parse ("1..5"), Range.Parse ("1..3").Add (Range.Parse ("3..5")));
			Assert.True (Range.Create (Inty.MaxValue).IsLeftBounded ());
		}

		[Fact]
		public void IntersectOfSeveralAndParseWithAnEmptyPiece()
		{
			Assert.Equal (Range.Parse ("4..5"), Range.Intersect (new[] { Range.Parse ("1..10"), Range.Parse ("1..5"), Range.Parse ("4..20") }));
			Assert.Equal (Range.Parse ("1, 3").ToString (), Range.Parse ("1,,3").ToString ());
		}
	}
}
