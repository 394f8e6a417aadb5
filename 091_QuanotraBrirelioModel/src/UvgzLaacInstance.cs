/*
 * Describes a UvgzLaac insurance instance. It reports the UvgzLaac domain, lists UvgzLaac under
 * AllowedSdRootTags and Institution under AllowedSdcRootTags, and leaves the rest to
 * CommonInsuranceInstance.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class UvgzLaacInstance : CommonInsuranceInstance, IUvgzLaacInstance
	{
		public UvgzLaacInstance(XElement element)
			: base(element)
		{
		}

		public UvgzLaacInstance(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgzLaac;
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.UvgzLaac;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Institution;
			}
		}
	}
}
