/*
 * Wraps a CompanyName element holding the HrRcName child and complementary lines, built from a
 * request configuration, from explicit values or from an existing element. Values are read from
 * and written to the XML directly, so there is no separate state to keep in sync. Modify changes
 * this instance in place and returns it, while With returns a changed clone, or this instance when
 * nothing would change.
 */
using Quanotra.Brirelio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class CompanyName
		: SdModel
	{
		public CompanyName(BrirelioVersion version, IRequestConfiguration requestConfig)
			: base(version, SdcTag.CompanyName)
		{
			// Only the company name comes from the configuration; no complementary lines are set.
			this.HrRcName = requestConfig.CompanyName;
		}

		public CompanyName(BrirelioVersion version, string hrRcName = null, IEnumerable<string> complementaryLines = null)
			: base(version, SdcTag.CompanyName)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
		}

		public CompanyName(XElement element, string hrRcName = null, IEnumerable<string> complementaryLines = null)
			: base(element)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
		}

		public CompanyName(XElement element, BrirelioVersion version, string hrRcName = null, IEnumerable<string> complementaryLines = null)
			: base(element, version)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
		}

		public string HrRcName
		{
			get
			{
				// Null when the HrRcName child is absent.
				return (string)this.Element(SdTag.HrRcName);
			}
			private set
			{
				this.SetValue(SdTag.HrRcName, value);
			}
		}

		public IEnumerable<string> ComplementaryLines
		{
			get
			{
				// Each ComplementaryLine child in document order yields its text; none gives an
				// empty sequence.
				return this
					.Elements(SdTag.ComplementaryLine)
					.Select(e => (string)e);
			}
			private set
			{
				if (value != null)
				{
					throw new NotImplementedException();
				}
			}
		}

		public CompanyName Clone()
		{
			return new CompanyName(this.CloneRoot(), null, null);
		}

		public CompanyName Modify(IRequestConfiguration requestConfig)
		{
			this.HrRcName = requestConfig.CompanyName;
			return this;
		}

		public CompanyName Modify(string hrRcName = null, IEnumerable<string> complementaryLines = null)
		{
			this.HrRcName = hrRcName;
			this.ComplementaryLines = complementaryLines;
			return this;
		}

		public CompanyName With(string hrRcName = null, IEnumerable<string> complementaryLines = null)
		{
			// Once a change is detected, both arguments are written to the clone as given, nulls
			// included, unlike MessageContext.With, which keeps current values for nulls.
			if (WillCauseChange(this.HrRcName, hrRcName) ||
				WillCauseChange(this.ComplementaryLines, complementaryLines))
			{
				var clone = this.Clone();

				clone.HrRcName = hrRcName;
				clone.ComplementaryLines = complementaryLines;

				return clone;
			}

			return this;
		}

		/// <summary>
		/// No checks are made, so any content passes.
		/// </summary>
		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.HrRcName;
			}
		}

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
				// HrRcName comes before ComplementaryLine in the child order given to the base
				// class.
				yield return SdTag.HrRcName;
				yield return SdTag.ComplementaryLine;
			}
		}
	}
}
