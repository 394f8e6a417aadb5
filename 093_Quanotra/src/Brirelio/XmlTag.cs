/*
 * Extension methods that translate the SdTag, SdcTag, SdstTag and SdAttribute enums to and from
 * XML names for a particular BrirelioVersion. Each forward method casts the version to int and
 * passes it as a revision to RTag or XTag: LocalName returns the bare name, HasVersion reports
 * whether the member has a revision for that version, and XName returns the full XName. The
 * reverse methods SdTag, SdcTag, SdstTag and SdAttr take an XName and return a nullable member
 * through XTag.TagOrDefault.
 */
using System.Xml.Linq;
using Quanotra.ComponentModel;

namespace Quanotra.Brirelio
{
	public static class XmlTag
	{
		/// <summary>
		/// The enum value is passed as the revision number, so a BrirelioVersion's integer value
		/// must match the revision numbering the tag attributes use.
		/// </summary>
		public static string LocalName (this SdTag tag, BrirelioVersion version)
		{
			return RTag.Name (tag, (int)version).LocalName;
		}

		public static string LocalName (this SdcTag tag, BrirelioVersion version)
		{
			return RTag.Name (tag, (int)version).LocalName;
		}

		public static string LocalName (this SdstTag tag, BrirelioVersion version)
		{
			return RTag.Name (tag, (int)version).LocalName;
		}

		public static string LocalName (this SdAttribute attr, BrirelioVersion version)
		{
			return RTag.Name (attr, (int)version).LocalName;
		}

		public static bool HasVersion (this SdTag tag, BrirelioVersion version)
		{
			return RTag.HasRevision (tag, (int)version);
		}

		public static bool HasVersion (this SdcTag tag, BrirelioVersion version)
		{
			return RTag.HasRevision (tag, (int)version);
		}

		public static bool HasVersion (this SdstTag tag, BrirelioVersion version)
		{
			return RTag.HasRevision (tag, (int)version);
		}

		public static bool HasVersion (this SdAttribute attr, BrirelioVersion version)
		{
			return RTag.HasRevision (attr, (int)version);
		}

		public static XName XName (this SdTag tag, BrirelioVersion version)
		{
			return XTag.XName<SdTag> (tag, (int)version);
		}

		public static XName XName (this SdcTag tag, BrirelioVersion version)
		{
			return XTag.XName<SdcTag> (tag, (int)version);
		}

		public static XName XName (this SdstTag tag, BrirelioVersion version)
		{
			return XTag.XName<SdstTag> (tag, (int)version);
		}

		public static XName XName (this SdAttribute attr, BrirelioVersion version)
		{
			return XTag.XName<SdAttribute> (attr, (int)version);
		}

		/// <summary>
		/// Unlike the forward methods, these take no version; a caller needing one can get it from
		/// the same XName through XmlNamespaces.Version.
		/// </summary>
		public static SdTag? SdTag(this XName name)
		{
			return XTag.TagOrDefault<SdTag> (name);
		}

		public static SdcTag? SdcTag(this XName name)
		{
			return XTag.TagOrDefault<SdcTag> (name);
		}

		public static SdstTag? SdstTag(this XName name)
		{
			return XTag.TagOrDefault<SdstTag> (name);
		}

		public static SdAttribute? SdAttr(this XName name)
		{
			return XTag.TagOrDefault<SdAttribute> (name);
		}
	}
}
