/*
 * Presents the pre-V4 BvgLpp identification element itself as an IBvgLppConsumer: insurance id and
 * contract identity sit directly beside the credentials rather than in a nested institution child.
 * The info constructor writes both values into that element, while the version constructor only
 * reads. Company name and customer identity do not exist in this layout and throw on access.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	internal class BvgLppConsumerV3 : SdModel, IBvgLppConsumer
	{
		public BvgLppConsumerV3(XElement element, CommonInsuranceInfo info)
			: base (element, info.Version)
		{
			this.InsuranceId = info.InsuranceId;
			this.ContractIdentity = info.ContractIdentity;
		}

		public BvgLppConsumerV3(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}


		/// <summary>
		/// Forwards to InsuranceCompanyName, so reading it throws too.
		/// </summary>
		public string InstanceName
		{
			get { return this.InsuranceCompanyName; }
		}

		public string InsuranceId
		{
			get { return (string) this.Element (SdTag.BvgLppInsuranceID); }
			private set { this.SetValue (SdTag.BvgLppInsuranceID, value); }
		}

		public string InsuranceCompanyName
		{
			get { throw PropertyNotAvailableException (SdTag.BvgLppInsuranceCompanyName); }
		}

		public string CustomerIdentity
		{
			get { throw PropertyNotAvailableException (SdTag.OwisCustomerIdentity); }
		}

		public string ContractIdentity
		{
			get { return (string) this.Element (SdTag.OwisContractIdentity); }
			private set { this.SetValue (SdTag.OwisContractIdentity, value); }
		}

		public string Comments
		{
			get { return (string) this.Element (SdTag.OwisComments); }
		}

		public INotifications Comment
		{
			// Always the shared empty set, whatever OwisComments text Comments returns.
			get { return Notifications.Empty; }
		}

		public ReceiverId ReceiverId
		{
			get { return new ReceiverId (this.DomainId); }
		}

		public DomainId DomainId
		{
			get { return DomainId.BvgLpp; }
		}
	
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockBvgLppReceiverIdentification;
			}
		}

		/// <summary>
		/// The same element holds the credentials, so the tag order starts with user and password
		/// and then gives the two insurance fields.
		/// </summary>
		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.OwisUser;
				yield return SdTag.BvgLppPassword;
				yield return SdTag.BvgLppInsuranceID;
				yield return SdTag.OwisContractIdentity;
			}
		}
	}
}
