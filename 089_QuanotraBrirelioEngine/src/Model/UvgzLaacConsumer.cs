/*
 * UvgzLaac institution element holding CommonInsuranceInfo content and reporting the UvgzLaac
 * domain; built from info under a chosen tag or read from XML, with OwisInstitution as its only
 * allowed root.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class UvgzLaacConsumer : CommonInsuranceInfo
	{
		public UvgzLaacConsumer(SdTag tag, CommonInsuranceInfo info)
			: base (tag, info)
		{
		}

		public UvgzLaacConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public UvgzLaacConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}


		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgzLaac;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.OwisInstitution;
			}
		}
	}
}
