/*
 * Builds or wraps the UvgzLaac receiver identification block tagged
 * DataBlockUvgzLaactReceiverIdentification. From credentials and CommonInsuranceInfo, the base
 * writes the key and password, then a UvgzLaacConsumer is added as the OwisInstitution child. The
 * XML constructors wrap an existing block.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class UvgzLaacIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		public UvgzLaacIdentification(Credentials credentials, CommonInsuranceInfo info)
			: base (info.Version, SdcTag.DataBlockUvgzLaactReceiverIdentification, credentials)
		{
			this.Institution = new UvgzLaacConsumer(SdTag.OwisInstitution, info);
		}

		public UvgzLaacIdentification(XElement element)
			: base (element)
		{
		}

		public UvgzLaacIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public UvgzLaacConsumer Institution
		{
			get
			{
				// Null if the child is missing; otherwise a new UvgzLaacConsumer with this block's
				// version on each read.
				var element = this.Element (SdTag.OwisInstitution);
				if (element != null)
				{
					return new UvgzLaacConsumer (element, this.Version);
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
				return DomainId.UvgzLaac;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockUvgzLaactReceiverIdentification;
			}
		}
	}
}
