/*
 * Parses a version specification string into an enumerable set of BrirelioVersion values.
 * BrirelioVersionRangeCollection.Parse splits on commas and hands each part to
 * BrirelioVersionRange.Parse, which splits on ".." into a half-open range or yields a single
 * version. A blank side of a range, or a blank single part, falls back to the first or last enum
 * member. Enumeration is lazy, and a range steps through the enum by incrementing its integer
 * value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Brirelio
{
	public class SingleBrirelioVersion : IBrirelioVersions
	{
		public SingleBrirelioVersion(BrirelioVersion? version)
		{
			// A null version, as from a blank part, picks the highest-valued member, since
			// Enum.GetValues returns members sorted by value.
			this.version = version ?? BrirelioVersionRange.All().Last();
		}

		public IEnumerator<BrirelioVersion> GetEnumerator()
		{
			return Enumerate().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private IEnumerable<BrirelioVersion> Enumerate()
		{
			yield return version;
		}

		readonly BrirelioVersion version;
	}

	public class BrirelioVersionRange : IBrirelioVersions
	{
		public static IBrirelioVersions Parse(string value)
		{
			var parts = value.Split(new string[] { ".." }, System.StringSplitOptions.None);
			// Only the first two pieces count, so "V2..V3..V4" is read as the range from V2 up to
			// V3.
			if (parts.Length > 1)
			{
				return new BrirelioVersionRange(ParseValue(parts[0]), ParseValue(parts[1]));
			}
			return new SingleBrirelioVersion(ParseValue(parts[0]));
		}

		internal static IEnumerable<BrirelioVersion> All()
		{
			return System.Enum.GetValues(typeof(BrirelioVersion)).Cast<BrirelioVersion>();
		}

		public BrirelioVersionRange(BrirelioVersion? begin, BrirelioVersion? end)
		{
			this.begin = begin ?? All().First();
			// The end is exclusive: "V2..V4" yields V2 and V3, while an open "V2.." sets the end
			// one past the last member so that member is included.
			this.end = end == null ? All().Last() + 1 : end.Value;
		}

		public IEnumerator<BrirelioVersion> GetEnumerator()
		{
			return Enumerate().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private static BrirelioVersion? ParseValue(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}
			// Names are matched case-insensitively, so "v3" parses; an unknown name makes
			// Enum.Parse throw.
			return (BrirelioVersion)System.Enum.Parse(typeof(BrirelioVersion), value, true);
		}

		private IEnumerable<BrirelioVersion> Enumerate()
		{
			var version = this.begin;
			while (version < this.end)
			{
				yield return version;
				++version;
			}
		}

		readonly BrirelioVersion begin;
		readonly BrirelioVersion end;
	}

	public class BrirelioVersionRangeCollection : IBrirelioVersions
	{
		public static IBrirelioVersions Parse(string value)
		{
			var parts = value.Split (',');
			// A single part skips the collection and returns the range or single version directly.
			if (parts.Length > 1) 
			{
				var rangeCollection = new BrirelioVersionRangeCollection ();
				foreach (var part in parts)
				{
					rangeCollection.versions.Add (BrirelioVersionRange.Parse (part));
				}
				return rangeCollection;
			} 
			else 
			{
				return BrirelioVersionRange.Parse (parts [0]);
			}
		}

		readonly IList<IBrirelioVersions> versions = new List<IBrirelioVersions>();

		public IEnumerator<BrirelioVersion> GetEnumerator()
		{
			return Enumerate().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private IEnumerable<BrirelioVersion> Enumerate()
		{
			// Parts are flattened in input order and Distinct drops versions repeated by
			// overlapping parts; "V2..V4,V3" yields V2 and V3 once each.
			return this.versions.SelectMany (versions => versions).Distinct ();
		}
	}
}
