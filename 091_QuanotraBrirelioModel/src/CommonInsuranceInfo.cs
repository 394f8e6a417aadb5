/*
 * Base for receiver models of the common insurance domains, storing insurance id, company name,
 * customer identity and contract identity as string child elements that read as null when absent.
 * Consumers such as KtgAmcConsumer and UvgLaaConsumer derive from it and supply the domain and
 * root tag.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class CommonInsuranceInfo : ReceiverInfo, ICommonInsuranceInfo
	{
		/// <summary>
		/// Builds a copy under a new tag with the source's version and writes all four fields
		/// through the private setters.
		/// </summary>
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

		/// <summary>
		/// The company name names the instance, so InstanceName is null when that tag is absent.
		/// </summary>
		public override string InstanceName
		{
			get { return this.InsuranceCompanyName; }
		}

		public string InsuranceId
		{
			get { return (string)Element(SdTag.InsuranceId); }
			private set { SetValue(SdTag.InsuranceId, value); }
		}

		public string InsuranceCompanyName
		{
			get { return (string)Element(SdTag.InsuranceCompanyName); }
			private set { SetValue(SdTag.InsuranceCompanyName, value); }
		}

		public string CustomerIdentity
		{
			get { return (string)Element(SdTag.CustomerIdentity); }
			private set { SetValue(SdTag.CustomerIdentity, value); }
		}

		public string ContractIdentity
		{
			get { return (string)Element(SdTag.ContractIdentity); }
			private set { SetValue(SdTag.ContractIdentity, value); }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.InsuranceId;
				yield return SdTag.InsuranceCompanyName;
				yield return SdTag.CustomerIdentity;
				yield return SdTag.ContractIdentity;
				yield return SdTag.Comment;
			}
		}
	}
}
