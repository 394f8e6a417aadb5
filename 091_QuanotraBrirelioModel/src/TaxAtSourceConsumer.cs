/*
 * A TaxAtSourceInfo model used as an Institution child; its constructors only forward, so canton
 * parsing, the copied fields and the child tag order all come from TaxAtSourceInfo.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Accepts only the Institution tag as root.
	/// </summary>
	public class TaxAtSourceConsumer : TaxAtSourceInfo, IInstitutionConsumer
	{
		public TaxAtSourceConsumer(SdTag tag, TaxAtSourceInfo info) : base(tag, info)
		{ }
		
		public TaxAtSourceConsumer(XElement element) : base(element)
		{ }

		public TaxAtSourceConsumer(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}
	}
}
