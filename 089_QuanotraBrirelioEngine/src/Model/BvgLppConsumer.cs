/*
 * Nested institution element used by the V4 BvgLpp identification: CommonInsuranceInfo content,
 * the BvgLpp domain and OwisInstitution as the only allowed root; built from info under a tag or
 * read from XML.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class BvgLppConsumer : CommonInsuranceInfo, IBvgLppConsumer
	{
		public BvgLppConsumer(SdTag tag, CommonInsuranceInfo info)
			: base (tag, info)
		{
		}

		public BvgLppConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public BvgLppConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.BvgLpp;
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
