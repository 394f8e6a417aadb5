/*
 * Notification read from Sd-tag child elements: a quality level parsed into an enum, a decimal
 * description code and a description text.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SdNotification : Notification
	{
		public SdNotification(XElement element) : base(element)
		{
		}

		public SdNotification(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public override QualityLevel QualityLevel {
			get
			{
				string code = (string)Element(SdTag.QualityLevel);
				// This parse is case-sensitive, unlike the case-insensitive parses elsewhere; a
				// missing level throws, since Enum.Parse rejects null.
				return (QualityLevel)Enum.Parse(typeof(QualityLevel), code);
			}
		}

		public override decimal DescriptionCode {
			// The cast is non-nullable, so a missing description code throws.
			get { return (decimal) Element (SdTag.DescriptionCode); }
		}

		public override string Description {
			get { return (string) Element (SdTag.Description); }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Notification; }
		}
	}
}
