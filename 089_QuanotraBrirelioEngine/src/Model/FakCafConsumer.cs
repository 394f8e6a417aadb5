/*
 * FakCaf institution element on top of FakCafInfo, created from an info object under a chosen tag
 * or wrapped from XML; only OwisInstitution is allowed as root.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class FakCafConsumer : FakCafInfo
	{
		public FakCafConsumer(SdTag tag, FakCafInfo info)
			: base (tag, info)
		{
		}

		public FakCafConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public FakCafConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
			: base (element, version)
		{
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
