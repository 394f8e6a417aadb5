using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// A UVGZ/LAAC receiver with the common insurance fields, rooted at the Institution tag.
	/// </summary>
	public class UvgzLaacConsumer : CommonInsuranceInfo, IInsuranceConsumer
	{
		public UvgzLaacConsumer(SdTag tag, CommonInsuranceInfo info) : base(tag, info)
		{ }

		public UvgzLaacConsumer(XElement element) : base(element)
		{ }

		public UvgzLaacConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public override DomainId DomainId
		{
			get { return DomainId.UvgzLaac; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
