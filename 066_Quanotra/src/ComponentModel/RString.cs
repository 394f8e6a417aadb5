using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quanotra.ComponentModel
{
	/// <summary>
	/// A string valid over a range of revisions, written "range:value" (see <see cref="RTagAttribute"/>).
	/// </summary>
	public sealed class RString : IEquatable<RString>
	{
		/// <summary>
		/// The value written for "no namespace" in a tag space's namespace list.
		/// </summary>
		public const string NoValue = "(-)";

		public RString(IRange revision, string value)
		{
			this.Revision = revision;
			this.Value    = value;
		}

		public IRange Revision
		{
			get;
			private set;
		}

		public string Value
		{
			get;
			private set;
		}

		/// <summary>
		/// Parses "[range:]value[; value...]": the range (as <see cref="Range.Parse"/> reads it, all
		/// revisions when absent) ends at the first single colon, "::" stands for a colon, and
		/// each value separated by ";" gives one string. "(-)" gives the empty string.
		/// </summary>
		public static IEnumerable<RString> Parse(string text)
		{
			IRange revision = Range.Infinity;
			var    buffer   = new StringBuilder ();

			for (var i = 0; i < text.Length; i++)
			{
				if (text[i] == ':' && i + 1 < text.Length && text[i + 1] == ':')
				{
					buffer.Append (':');
					i++;
				}
				else if (text[i] == ':' && revision.IsInfinite () && buffer.Length > 0)
				{
					revision = Range.Parse (buffer.ToString ());
					buffer.Clear ();
				}
				else
				{
					buffer.Append (text[i]);
				}
			}

			return buffer.ToString ().Split (';')
				.Select (value => value.Trim ())
				.Select (value => new RString (revision, value == RString.NoValue ? string.Empty : value))
				.ToArray ();
		}

		/// <summary>
		/// The name of an enum value that has no <see cref="RTagAttribute"/>, valid for all revisions.
		/// </summary>
		public static RString DefaultFor<TEnum>(TEnum value)
			where TEnum : struct
		{
			return new RString (Range.Infinity, value.ToString ());
		}

		public bool Match(IRange revision)
		{
			return revision == null || !Range.IsEmpty (this.Revision.Intersect (revision));
		}

		public override string ToString()
		{
			return string.Format ("{0} : {1}", Range.ToStringSafe (this.Revision), this.Value);
		}

		public override int GetHashCode()
		{
			return (this.Value ?? "").GetHashCode () ^ Range.GetHashCodeSafe (this.Revision);
		}

		public override bool Equals(object obj)
		{
			return this.Equals (obj as RString);
		}

		public bool Equals(RString other)
		{
			return other != null && this.Value == other.Value && object.Equals (this.Revision, other.Revision);
		}
	}

	public static class RStringExtensions
	{
		/// <summary>
		/// Joins the strings that have the same value into one string over all their revisions.
		/// <paramref name="exclusiveRange"/> receives the revisions where at most one string
		/// applies, that is all revisions less those where two strings overlap.
		/// </summary>
		public static RString[] Reduce(this RString[] source, out IRange exclusiveRange)
		{
			var reduced = source
				.GroupBy (s => s.Value)
				.Select (g => new RString (Range.Create (g.Select (s => s.Revision)), g.Key))
				.ToArray ();

			var overlaps = reduced.SelectMany ((a, i) => reduced.Skip (i + 1).Select (b => a.Revision.Intersect (b.Revision)));

			exclusiveRange = Range.Infinity.Subtract (Range.Create (overlaps));

			return reduced;
		}

		/// <summary>
		/// Reduces the strings and cuts their revisions to <paramref name="range"/>, dropping those
		/// left with none, so that they are not bound at revisions where two namespaces overlap.
		/// </summary>
		public static RString[] Reduce(this RString[] source, IRange range)
		{
			IRange ignored;

			return source.Reduce (out ignored)
				.Select (s => new RString (s.Revision.Intersect (range), s.Value))
				.Where (s => !Range.IsEmpty (s.Revision))
				.ToArray ();
		}
	}
}
