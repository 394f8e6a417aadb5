/*
 * A TaxInfo model used as an Institution child; it restates the Institution root that TaxInfo
 * already allows and otherwise only forwards its constructors.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class TaxConsumer : TaxInfo, IOfficeConsumer
	{
		public TaxConsumer(SdTag tag, TaxInfo info) : base(tag, info)
		{ }
		
		public TaxConsumer(XElement element) : base(element)
		{ }

		public TaxConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
