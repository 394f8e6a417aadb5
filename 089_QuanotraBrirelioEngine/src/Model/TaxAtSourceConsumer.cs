/*
 * TaxAtSource institution element built on TaxAtSourceInfo, created from info under a given tag or
 * read from XML, with OwisInstitution as its only allowed root.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class TaxAtSourceConsumer : TaxAtSourceInfo
	{
		public TaxAtSourceConsumer(SdTag tag, TaxAtSourceInfo info)
			: base (tag, info)
		{
		}

		public TaxAtSourceConsumer(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public TaxAtSourceConsumer(System.Xml.Linq.XElement element, BrirelioVersion version)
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
