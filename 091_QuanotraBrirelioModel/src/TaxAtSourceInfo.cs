using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Unlike the tax form, the canton here is required.
	/// </summary>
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
				// Enum.Parse throws when the element is missing or holds an unknown canton name.
				var canton = (string)Element(SdTag.SD_TG_CO_TAXCANTONID);
				return (Canton)Enum.Parse(typeof(Canton), canton);
			}
			// Stored as the enum name, so reading it back parses the same text.
			private set { SetValue(SdTag.SD_TG_CO_TAXCANTONID, value.ToString()); }
		}

		public string CustomerIdentity
		{
			get { return (string)Element(SdTag.SD_TG_CO_INSURANCECUSTOMERID); }
			private set { SetValue(SdTag.SD_TG_CO_INSURANCECUSTOMERID, value); }
		}

		public string PayrollUnit
		{
			get { return (string)Element(SdTag.SD_TG_BY_PAYROLLUNIT); }
			private set { SetValue(SdTag.SD_TG_BY_PAYROLLUNIT, value); }
		}

		public override string InstanceName
		{
			get { return this.CantonId.ToString(); }
		}

		public override DomainId DomainId
		{
			get { return DomainId.TaxAtSource; }
		}

		/// <summary>
		/// No comment tag is listed, unlike the other receivers.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.SD_TG_CO_TAXCANTONID;
				yield return SdTag.SD_TG_CO_INSURANCECUSTOMERID;
				yield return SdTag.SD_TG_BY_PAYROLLUNIT;
			}
		}
	}
}
