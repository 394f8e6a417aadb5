/*
 * Common insurance info for the UvgLaa domain, accepting only the Institution root tag; the
 * fields, the copying and the child tag order all come from CommonInsuranceInfo.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class UvgLaaConsumer : CommonInsuranceInfo, IInsuranceConsumer
	{
		public UvgLaaConsumer(SdTag tag, CommonInsuranceInfo info) : base(tag, info)
		{ }

		public UvgLaaConsumer(XElement element) : base(element)
		{ }

		public UvgLaaConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public override DomainId DomainId
		{
			get { return DomainId.UvgLaa; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
