/*
 * UvgLaa institution element holding CommonInsuranceInfo content and reporting the UvgLaa domain;
 * built from info under a chosen tag or read from XML, with OwisInstitution as its only allowed
 * root.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class UvgLaaConsumer : CommonInsuranceInfo
	{
		public UvgLaaConsumer(SdTag tag, CommonInsuranceInfo info)
			: base (tag, info)
		{
		}

		public UvgLaaConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public UvgLaaConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}


		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgLaa;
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
