/*
 * Declares enums tagged with RTag attributes of the form "revisions:value", where spans such as
 * "..3" or "4.." choose a name or namespace by revision. Checks that XTag and RTag resolve names
 * for each revision and map names back to enum values.
 */
using System.Xml.Linq;
using Quanotra.ComponentModel;
using Xunit;

namespace Quanotra.Tests
{
	public class RTagSpaceTests
	{
		[RTag ("4:http:://x/v4")]
		[RTag ("3:http:://x/v3")]
		[RTag ("..3:(-)")]
		public enum Tag
		{
			[RTag ("Name")]
			Name,
			[RTag ("..4:Comments")]
			[RTag ("4..:Comment")]
			Comment,
			[RTag ("4..:Added")]
			Added,
		}

		[RTag ("..3:(-)")]
		public enum Attr
		{
			[RTag ("canton")]
			Canton,
		}

		public enum State
		{
			Started,
			[RTag ("-1:OldDone; Done")]
			Done,
		}

		[Fact]
		public void NamesFollowRevision()
		{
			Assert.Equal (XName.Get ("Comments", "http://x/v3"), XTag.XName (Tag.Comment, 3));
			Assert.Equal (XName.Get ("Comment", "http://x/v4"), XTag.XName (Tag.Comment, 4));
			Assert.Equal (XName.Get ("Name"), XTag.XName (Tag.Name, 2));
			Assert.Equal ("http://x/v4", XTag.XNamespace<Tag> (4).NamespaceName);
			Assert.False (RTag.HasRevision (Tag.Added, 3));
			Assert.True (RTag.HasRevision (Tag.Added, 4));
			// A name open to all revisions stays past the last namespace, with no namespace.
			Assert.Equal (XName.Get ("canton"), XTag.XName (Attr.Canton, 4));
		}

		[Fact]
		public void TagsAreFoundByName()
		{
			Assert.Equal (Tag.Comment, XTag.TagOrDefault<Tag> (XName.Get ("Comment", "http://x/v4")));
			Assert.Equal (Tag.Comment, XTag.TagOrDefault<Tag> (XName.Get ("Comments", "http://x/v3")));
			// Comment exists only from revision 4 on, so the v3 namespace does not find it.
			Assert.Null (XTag.TagOrDefault<Tag> (XName.Get ("Comment", "http://x/v3")));

			// OldDone, listed on Done with revision -1, still resolves to Done, and a member with
			// no attribute is found by its own name.
			Assert.Equal (State.Done, RTag.Tag<State> (TagName.Get ("OldDone")).Value);
			Assert.Equal (State.Started, RTag.Tag<State> (TagName.Get ("Started")).Value);
		}
	}
}
