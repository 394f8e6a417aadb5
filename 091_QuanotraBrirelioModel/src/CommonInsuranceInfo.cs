using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The copy constructor takes the source's version and copies all four identifiers under the
	/// new tag.
	/// </summary>
	public abstract class CommonInsuranceInfo : ReceiverInfo, ICommonInsuranceInfo
	{
		public CommonInsuranceInfo(SdTag tag, CommonInsuranceInfo info) : base(info.Version, tag)
		{
			this.InsuranceId = info.InsuranceId;
			this.InsuranceCompanyName = info.InsuranceCompanyName;
			this.CustomerIdentity = info.CustomerIdentity;
			this.ContractIdentity = info.ContractIdentity;
		}
		
		public CommonInsuranceInfo(XElement element) : base(element)
		{ }

		public CommonInsuranceInfo(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public override string InstanceName
		{
			// Null when no company name element is present.
			get { return this.InsuranceCompanyName; }
		}

		public string InsuranceId
		{
			get { return (string)Element(SdTag.SD_TG_CO_INSURANCEID); }
			private set { SetValue(SdTag.SD_TG_CO_INSURANCEID, value); }
		}

		public string InsuranceCompanyName
		{
			get { return (string)Element(SdTag.SD_TG_CO_INSURANCENAME); }
			private set { SetValue(SdTag.SD_TG_CO_INSURANCENAME, value); }
		}

		public string CustomerIdentity
		{
			get { return (string)Element(SdTag.SD_TG_CO_INSURANCECUSTOMERID); }
			private set { SetValue(SdTag.SD_TG_CO_INSURANCECUSTOMERID, value); }
		}

		public string ContractIdentity
		{
			get { return (string)Element(SdTag.SD_TG_CO_CONTRACTID); }
			private set { SetValue(SdTag.SD_TG_CO_CONTRACTID, value); }
		}

		/// <summary>
		/// Child element order on write; the comment comes after the four identifiers.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.SD_TG_CO_INSURANCEID;
				yield return SdTag.SD_TG_CO_INSURANCENAME;
				yield return SdTag.SD_TG_CO_INSURANCECUSTOMERID;
				yield return SdTag.SD_TG_CO_CONTRACTID;
				yield return SdTag.SD_TG_CO_COMPANYCOMMENT;
			}
		}
	}
}
