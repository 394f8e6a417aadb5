/*
 * Stand-alone BvgLpp model rooted at SdcTag.BvgLpp, holding key, password, insurance id and
 * contract identity as ordered child tags. Built from an element plus a CommonInsuranceInfo, it
 * copies only the id and the contract identity; company name and customer identity are not kept,
 * so their getters throw.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	class BvgLppConsumerV3 : SdModel, IBvgLppConsumer
	{
        /// <summary>
        /// The version comes from the info, and the two copied values go through the private
        /// setters.
        /// </summary>
        public BvgLppConsumerV3(XElement element, CommonInsuranceInfo info) : base(element, info.Version)
		{
            this.InsuranceId = info.InsuranceId;
            this.ContractIdentity = info.ContractIdentity;
        }

        public BvgLppConsumerV3(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public string InstanceName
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
			get { throw PropertyNotAvailableException(SdTag.InsuranceCompanyName); }
		}

		public string CustomerIdentity
		{
			get { throw PropertyNotAvailableException(SdTag.CustomerIdentity); }
		}

		public string ContractIdentity
		{
			get { return (string)Element(SdTag.ContractIdentity); }
			private set { SetValue(SdTag.ContractIdentity, value); }
		}

		public string Comments
		{
			get { return (string)Element(SdTag.Comment); }
		}

		public INotifications Comment
		{
			// Structured comments are not stored in this model, so an empty set is returned.
			get { return Notifications.Empty; }
		}

		public ReceiverId ReceiverId
		{
			get { return new ReceiverId(DomainId); }
		}

		public DomainId DomainId
		{
			get { return DomainId.BvgLpp; }
		}

		protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.BvgLpp; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.Key;
				yield return SdTag.Password;
				yield return SdTag.InsuranceId;
				yield return SdTag.ContractIdentity;
			}
		}
	}
}
