/*
 * Shared reader for tax-at-source correction data and base of TaxAtSourceOldNewResult. It gives
 * optional declaration-category and tax-at-source-category wrappers plus three nullable amounts,
 * and each wrapper is built anew on access with this object's Version.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class TaxAtSourceCorrectionBase : SdModel
	{
		public TaxAtSourceCorrectionBase(XElement element)
			: base (element)
		{
		}

		public TaxAtSourceCorrectionBase(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public DeclarationCategory DeclarationCategory
		{
			get
			{
				XElement element = this.Element (SdTag.DeclarationCategory);

				// A missing child yields null, so callers must test for it before reading through
				// the wrapper.
				if (element != null)
				{
                    return new DeclarationCategory(element, this.Version);
				}

				return null;
			}
		}

		public TaxAtSourceCategory TaxAtSourceCategory
		{
			get
			{
				XElement element = this.Element (SdTag.TaxAtSourceCategory);

				if (element != null)
				{
                    return new TaxAtSourceCategory(element, this.Version);
				}

				return null;
			}
		}

		/// <summary>
		/// With a nullable decimal cast, a missing element gives null. Text that is present but not
		/// a valid decimal throws FormatException.
		/// </summary>
		public decimal?					TaxableEarning
		{
			get
			{
				return (decimal?) this.Element (SdTag.TaxableEarning);
			}
		}

		public decimal?					AscertainedTaxableEarning
		{
			get
			{
				return (decimal?) this.Element (SdTag.AscertainedTaxableEarning);
			}
		}

		public decimal?					TaxAtSource
		{
			get
			{
				return (decimal?) this.Element (SdTag.TaxAtSource);
			}
		}
	}
}
