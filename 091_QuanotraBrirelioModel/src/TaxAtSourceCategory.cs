using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Withdrawal-tax category. Each getter returns null when its element is absent, so callers
	/// must test which one is set.
	/// </summary>
	public class TaxAtSourceCategory : SdModel
	{
		public TaxAtSourceCategory(XElement element)
			: base (element)
		{
		}

		public TaxAtSourceCategory(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public string TaxAtSourceCode
		{
			get
			{
				return (string) this.Element (SdTag.Eck153);
			}
		}

		public string CategoryPredefined
		{
			get
			{
				return (string) this.Element (SdTag.Eck26);
			}
		}

		public string CategoryOpen
		{
			get
			{
				return (string) this.Element (SdTag.Eck25);
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Eck152;
			}
		}
	}
}
