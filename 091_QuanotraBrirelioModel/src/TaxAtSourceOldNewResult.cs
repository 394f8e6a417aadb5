using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Accepts both Old and New as root, so one type serves both ReversalResult.Old and
	/// ReversalResult.New.
	/// </summary>
	public class TaxAtSourceOldNewResult : TaxAtSourceCorrectionBase
	{
        public TaxAtSourceOldNewResult(XElement element)
            : base(element)
        {
        }

        public TaxAtSourceOldNewResult(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Old;
				yield return SdTag.New;
			}
		}
	}
}
