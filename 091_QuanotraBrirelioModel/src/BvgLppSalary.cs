using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Salary block for the BvgLpp domain with code and annual basis.
	/// </summary>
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
			get { return (string) Element(SdTag.SdcBvgLppCode); }
			private set { SetValue(SdTag.SdcBvgLppCode, value); }
		}

		public decimal? BvgLppAnnualBasis
		{
			// The nullable cast gives null when the element is absent instead of throwing.
			get { return (decimal?) Element(SdTag.SdcBvgLppAnnualBasis); }
			private set { SetValue(SdTag.SdcBvgLppAnnualBasis, value); }
		}

		public override DomainId DomainId { get { return DomainId.BvgLpp; } }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.SdcBvgLppTaxAtSource; }
		}
	}
}
