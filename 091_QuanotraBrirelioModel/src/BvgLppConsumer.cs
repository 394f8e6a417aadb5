using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Accepts only the Institution tag as root, the same as the other consumers.
	/// </summary>
	public class BvgLppConsumer : CommonInsuranceInfo, IBvgLppConsumer
	{
		public BvgLppConsumer(SdTag tag, CommonInsuranceInfo info) : base(tag, info)
		{ }

		public BvgLppConsumer(XElement element) : base(element)
		{ }

		public BvgLppConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public override DomainId DomainId
		{
			get { return DomainId.BvgLpp; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
