/*
 * AhvAvs institution element reusing AhvAvsInfo's content, built from an info object under a given
 * tag or read from XML; OwisInstitution is its only allowed root tag.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class AhvAvsConsumer : AhvAvsInfo
	{
		public AhvAvsConsumer(SdTag tag, AhvAvsInfo info)
			: base (tag, info)
		{
		}

		public AhvAvsConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public AhvAvsConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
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
