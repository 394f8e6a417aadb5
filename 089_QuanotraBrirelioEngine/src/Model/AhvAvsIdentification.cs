/*
 * Models the AhvAvs receiver identification block: the credentials constructor has the base write
 * the key and password, then nests an AhvAvsConsumer built from the info as the OwisInstitution
 * child, while the XML constructors wrap an existing block.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public sealed class AhvAvsIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		public AhvAvsIdentification(Credentials credentials, AhvAvsInfo info)
			: base (info.Version, SdcTag.DataBlockAhvAvsReceiverIdentification, credentials)
		{
			this.Institution = new AhvAvsConsumer(SdTag.OwisInstitution, info);
		}

		public AhvAvsIdentification(XElement element)
			: base (element)
		{
		}

		public AhvAvsIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public AhvAvsConsumer Institution
		{
			get 
			{ 
				// Looks the child up on every read and returns a new wrapper carrying this block's
				// version, or null when the block has no OwisInstitution child.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new AhvAvsConsumer (element, this.Version);
				}

				return null;
			}
			private set
			{
				this.SetElement (SdTag.OwisInstitution, value);
			}
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.AhvAvs;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockAhvAvsReceiverIdentification;
			}
		}
	}
}
