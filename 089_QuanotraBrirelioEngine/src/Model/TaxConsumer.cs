/*
 * Tax institution element reusing TaxInfo's content, built from info under a tag or read from XML;
 * OwisInstitution is its sole allowed root.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class TaxConsumer : TaxInfo
	{
		public TaxConsumer(SdTag tag, TaxInfo info)
			: base (tag, info)
		{
		}

		public TaxConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public TaxConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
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
