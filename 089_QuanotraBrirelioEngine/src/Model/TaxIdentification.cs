/*
 * Tax receiver identification, typed as an office identification and tagged
 * DataBlockONPReceiverIdentification. From credentials and TaxInfo, the base writes the key and
 * password, then a TaxConsumer becomes the OwisInstitution child.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class TaxIdentification : ReceiverIdentification, IOfficeIdentification
	{
		public TaxIdentification(Credentials credentials, TaxInfo info)
			: base (info.Version, SdcTag.DataBlockONPReceiverIdentification, credentials)
		{
			this.Institution = new TaxConsumer(SdTag.OwisInstitution, info);
		}

		public TaxIdentification(XElement element)
			: base (element)
		{
		}

		public TaxIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public TaxConsumer Institution
		{
			get
			{
				// Returns null when that child is absent, else a new TaxConsumer with this block's
				// version.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new TaxConsumer (element, this.Version);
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
				return DomainId.Tax;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockONPReceiverIdentification;
			}
		}
	}
}
