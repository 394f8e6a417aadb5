/*
 * Notification read from Sdc-tag child elements, mirroring SdNotification: a quality level, a
 * decimal description code and a description text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SdcNotification : Notification
	{
		public SdcNotification(XElement element) : base(element)
		{
		}

		public SdcNotification(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public override QualityLevel QualityLevel {
			get 
			{
				string code = (string)Element (SdcTag.QualityLevel);
				// Parsed case-sensitively; a missing level yields null, and Enum.Parse then
				// throws.
				return (QualityLevel)Enum.Parse (typeof (QualityLevel), code);
			}
		}

		public override decimal DescriptionCode {
			// The cast is non-nullable, so a missing code throws.
			get { return (Decimal) Element (SdcTag.DescriptionCode); }
		}

		public override string Description {
			get { return (string) Element (SdcTag.Description); }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Notification; }
		}
	}
}
