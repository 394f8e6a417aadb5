/*
 * Builds or wraps the KtgAmc receiver identification block. From credentials plus
 * CommonInsuranceInfo, it lets the base write the key and password and then adds a KtgAmcConsumer
 * as the OwisInstitution child. From XML, it wraps an existing
 * DataBlockKtgAmcReceiverIdentification block.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class KtgAmcIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		public KtgAmcIdentification(Credentials credentials, CommonInsuranceInfo info)
			: base (info.Version, SdcTag.DataBlockKtgAmcReceiverIdentification, credentials)
		{
			this.Institution = new KtgAmcConsumer(SdTag.OwisInstitution, info);
		}
	
		public KtgAmcIdentification(XElement element)
			: base (element)
		{
		}

		public KtgAmcIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public KtgAmcConsumer Institution
		{
			get
			{
				// No OwisInstitution child means null; otherwise each read wraps the child anew
				// with this block's version.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new KtgAmcConsumer (element, this.Version);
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
				return DomainId.KtgAmc;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockKtgAmcReceiverIdentification;
			}
		}
	}
}
