/*
 * Builds or wraps the UvgLaa receiver identification block. From credentials and
 * CommonInsuranceInfo, the base writes the key and password, then a UvgLaaConsumer is added as the
 * OwisInstitution child. The XML constructors wrap an existing
 * DataBlockUvgLaaReceiverIdentification block.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class UvgLaaIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		public UvgLaaIdentification(Credentials credentials, CommonInsuranceInfo info)
			: base (info.Version, SdcTag.DataBlockUvgLaaReceiverIdentification, credentials)
		{
			this.Institution = new UvgLaaConsumer(SdTag.OwisInstitution, info);
		}

		public UvgLaaIdentification(XElement element)
			: base (element)
		{
		}

		public UvgLaaIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public UvgLaaConsumer Institution
		{
			get
			{
				// Null if the child is missing; otherwise a new wrapper with this block's version
				// on each read.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new UvgLaaConsumer (element, this.Version);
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
				return DomainId.UvgLaa;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockUvgLaaReceiverIdentification;
			}
		}
	}
}
