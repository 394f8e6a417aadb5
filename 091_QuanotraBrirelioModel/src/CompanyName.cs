
/*
 * Models a company name that holds one HrRcName value and read-only complementary lines. Values
 * arrive through the constructors or through the two Modify overloads, which change this instance
 * and return it. With leaves this instance alone and returns a changed clone, but only when
 * WillCauseChange reports a difference.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public partial class CompanyName : SdModel
	{
		public CompanyName(
			BrirelioVersion version,
			IRequestConfiguration requestConfig)
			: this (version, hrRcName: requestConfig.CompanyName)
		{
		}

		public CompanyName(
			BrirelioVersion version,
			string hrRcName = null,
			IEnumerable<string> complementaryLines = null)
			: base (version, SdcTag.CompanyName)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
		}

		public CompanyName(
			XElement element,
			string hrRcName = null,
			IEnumerable<string> complementaryLines = null)
			: base (element)
		{
			// The setters run even when the arguments are left at their null defaults, so wrapping
			// an element always writes HrRcName through SetValue.
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
		}

		public CompanyName(
			XElement element,
			BrirelioVersion version,
			string hrRcName = null,
			IEnumerable<string> complementaryLines = null)
			: base (element, version)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
		}

		public string HrRcName
		{
			get
			{
				return (string) this.Element (SdTag.HrRcName);
			}
			private set
			{
				this.SetValue (SdTag.HrRcName, value);
			}
		}

		public IEnumerable<string> ComplementaryLines
		{
			get
			{
				return this.Elements (SdTag.ComplementaryLine).Select (e => (string) e);
			}
			private set
			{
				// Only null is accepted. Any non-null sequence, even an empty one, throws
				// NotSupportedException, so complementary lines can only be read from existing XML
				// and never written.
				if (value != null)
				{
					throw new System.NotSupportedException ();
				}
			}
		}

		public CompanyName Clone()
		{
			// The clone's constructor passes null into both setters; With then writes the
			// requested values onto the copy.
			return new CompanyName (this.CloneRoot (), hrRcName: null, complementaryLines: null);
		}

		public CompanyName Modify(
			IRequestConfiguration requestConfig)
		{
			this.HrRcName = requestConfig.CompanyName;
			return this;
		}

		public CompanyName Modify(
			string hrRcName = null,
			IEnumerable<string> complementaryLines = null)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
			return this;
		}
		
		public CompanyName With(
			string hrRcName = null,
			IEnumerable<string> complementaryLines = null)
		{
			// A difference in either value triggers a copy, and both values are then written to
			// it, so an argument left as null is also written as null on the copy.
			if (WillCauseChange (this.HrRcName, hrRcName) || WillCauseChange (this.ComplementaryLines, complementaryLines))
			{
				var copy = this.Clone ();
				copy.HrRcName = hrRcName;
				copy.ComplementaryLines = complementaryLines;
				return copy;
			}
			return this;
		}

		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Name;
			}
		}

		/// <summary>
		/// Both SdTag.Name and SdcTag.CompanyName are accepted as roots. The version-only
		/// constructor creates the element under the Sdc tag.
		/// </summary>
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CompanyName;
			}
		}

		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.HrRcName;
				yield return SdTag.ComplementaryLine;
			}
		}
	}
}
