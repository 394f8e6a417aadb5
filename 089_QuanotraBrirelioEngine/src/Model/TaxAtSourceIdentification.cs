/*
 * Builds or wraps the TaxAtSource receiver identification block, exposed as an
 * IInstitutionIdentification. The credentials constructor lets the base store the key and
 * password, then attaches a TaxAtSourceConsumer made from the info as the OwisInstitution child.
 * The XML constructors wrap an existing block.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class TaxAtSourceIdentification : ReceiverIdentification, IInstitutionIdentification
	{
		public TaxAtSourceIdentification(Credentials credentials, TaxAtSourceInfo info)
			: base (info.Version, SdcTag.DataBlockTaxAtSourceReceiverIdentification, credentials)
		{
			this.Institution = new TaxAtSourceConsumer (SdTag.OwisInstitution, info);
		}

		public TaxAtSourceIdentification(XElement element)
			: base (element)
		{
		}

		public TaxAtSourceIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public TaxAtSourceConsumer Institution
		{
			get
			{
				// Searched on every access: null when missing, otherwise a new TaxAtSourceConsumer
				// sharing this block's version.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new TaxAtSourceConsumer (element, this.Version);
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
				return DomainId.TaxAtSource;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockTaxAtSourceReceiverIdentification;
			}
		}
	}
}
