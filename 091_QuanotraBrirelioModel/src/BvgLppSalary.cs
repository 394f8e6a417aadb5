/*
 * Salary model for the BvgLpp domain that also carries a code and an annual basis. Both values are
 * read from child elements and can only be written from inside this class.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class BvgLppSalary : InstitutionSalary, IInsuranceSalary
	{
		#region Constructors

		public BvgLppSalary(XElement element) : base(element)
		{
		}

		public BvgLppSalary(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		#endregion

		public string BvgLppCode
		{
			get { return (string) Element(SdTag.BvgLppCode); }
			private set { SetValue(SdTag.BvgLppCode, value); }
		}

		public decimal? BvgLppAnnualBasis
		{
			// The nullable cast makes a missing annual basis read as null instead of failing.
			get { return (decimal?) Element(SdTag.BvgLppAnnualBasis); }
			private set { SetValue(SdTag.BvgLppAnnualBasis, value); }
		}

		public override DomainId DomainId { get { return DomainId.BvgLpp; } }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.BvgLppSalary; }
		}
	}
}
