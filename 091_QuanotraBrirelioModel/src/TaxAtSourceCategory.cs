/*
 * Exposes the three text fields of a category element rooted at TaxAtSourceCategory. Each field is
 * read with a string cast, so a missing child yields null instead of throwing, and any field may
 * be absent.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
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
				return (string) this.Element (SdTag.TaxAtSourceCode);
			}
		}

		public string CategoryPredefined
		{
			get
			{
				return (string) this.Element (SdTag.CategoryPredefined);
			}
		}

		public string CategoryOpen
		{
			get
			{
				return (string) this.Element (SdTag.CategoryOpen);
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.TaxAtSourceCategory;
			}
		}
	}
}
