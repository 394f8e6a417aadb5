/*
 * Common insurance info for the KtgAmc domain, rooted only at the Institution tag;
 * CommonInsuranceInfo holds the fields, the copy logic and the child tag order.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class KtgAmcConsumer : CommonInsuranceInfo, IInsuranceConsumer
	{
		public KtgAmcConsumer(SdTag tag, CommonInsuranceInfo info) : base(tag, info)
		{ }

		public KtgAmcConsumer(XElement element) : base(element)
		{ }

		public KtgAmcConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public override DomainId DomainId
		{
			get { return DomainId.KtgAmc; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
