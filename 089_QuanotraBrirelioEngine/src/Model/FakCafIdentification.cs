/*
 * Builds or wraps the FakCaf receiver identification block. When it is built from credentials and
 * FakCafInfo, the base writes the key and password first, and the constructor then adds a
 * FakCafConsumer as the OwisInstitution child.
 */
using Quanotra.Brirelio.Engine.Model;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class FakCafIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		public FakCafIdentification(Credentials credentials, FakCafInfo info)
			: base (info.Version, SdcTag.DataBlockFakCafReceiverIdentification, credentials)
		{
			this.Institution = new FakCafConsumer(SdTag.OwisInstitution, info);
		}

		public FakCafIdentification(XElement element)
			: base (element)
		{
		}

		public FakCafIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public FakCafConsumer Institution
		{
			get
			{
				// An absent child gives null; otherwise a new FakCafConsumer carrying this block's
				// version is returned on each call.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new FakCafConsumer (element, this.Version);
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
				return DomainId.FakCaf;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockFakCafReceiverIdentification;
			}
		}
	}
}
