/*
 * Base for tax-at-source receiver models holding canton, customer identity and payroll unit as
 * child elements. The canton is stored as its enum name, parsed back on each read, and also names
 * the instance. The tag-and-info constructor copies all three into a model under another tag.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class TaxAtSourceInfo : ReceiverInfo, ITaxAtSourceInfo
	{
		public TaxAtSourceInfo(SdTag tag, TaxAtSourceInfo info) : base(info.Version, tag)
		{
			this.CantonId = info.CantonId;
            this.CustomerIdentity = info.CustomerIdentity;
            this.PayrollUnit = info.PayrollUnit;
        }
		
		public TaxAtSourceInfo(XElement element) : base(element)
		{ }

		public TaxAtSourceInfo(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public Canton CantonId
		{
			get
			{
				// Round trip: the setter writes value.ToString(), the member's name, and
				// Enum.Parse maps that name back to the same Canton member.
				var canton = (string)Element(SdTag.CantonId);
				return (Canton)Enum.Parse(typeof(Canton), canton);
			}
			private set { SetValue(SdTag.CantonId, value.ToString()); }
		}

		public string CustomerIdentity
		{
			get { return (string)Element(SdTag.CustomerIdentity); }
			private set { SetValue(SdTag.CustomerIdentity, value); }
		}

		public string PayrollUnit
		{
			get { return (string)Element(SdTag.PayrollUnit); }
			private set { SetValue(SdTag.PayrollUnit, value); }
		}

		public override string InstanceName
		{
			get { return this.CantonId.ToString(); }
		}

		public override DomainId DomainId
		{
			get { return DomainId.TaxAtSource; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.CantonId;
				yield return SdTag.CustomerIdentity;
				yield return SdTag.PayrollUnit;
			}
		}
	}
}
