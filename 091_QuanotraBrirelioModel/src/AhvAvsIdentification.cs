
/*
 * Identification for the AhvAvs domain, rooted at SdcTag.AhvAvs, holding a key and password plus
 * one Institution child. The credentials constructor copies the given info into a new consumer
 * under the Institution tag and stores it as a child element.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public sealed class AhvAvsIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		public AhvAvsIdentification(Credentials credentials, AhvAvsInfo info) : base(info.Version, SdcTag.AhvAvs, credentials)
		{
			this.Institution = new AhvAvsConsumer(SdTag.Institution, info);
		}

		public AhvAvsIdentification(XElement element) : base(element)
		{ }
		
		public AhvAvsIdentification(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public AhvAvsConsumer Institution
		{
			get
			{
				// Every read wraps the child in a new consumer that takes this identification's
				// Version; with no Institution child the result is null.
				var institution = Element(SdTag.Institution);
				if (institution != null)
				{
					return new AhvAvsConsumer(institution, this.Version);
				}
				else
				{
					return null;
				}
			}
			private set { SetElement(SdTag.Institution, value); }
		}

		public override DomainId DomainId
		{
			get { return DomainId.AhvAvs; }
		}

		protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.AhvAvs; }
		}
	}
}
