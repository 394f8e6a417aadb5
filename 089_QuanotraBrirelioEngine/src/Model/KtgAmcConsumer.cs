/*
 * KtgAmc institution element holding CommonInsuranceInfo content and reporting the KtgAmc domain;
 * it is built from info under a chosen tag or read from XML, and OwisInstitution is its only
 * allowed root.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class KtgAmcConsumer : CommonInsuranceInfo
	{
		public KtgAmcConsumer(SdTag tag, CommonInsuranceInfo info)
			: base (tag, info)
		{
		}

		public KtgAmcConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public KtgAmcConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}


		public override DomainId DomainId
		{
			get
			{
				return DomainId.KtgAmc;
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
