/*
 * Period salary model for the BvgLpp domain. Its receiver combines DomainId.BvgLpp with the
 * inherited institution reference, and only a BvgLppPeriodSalary root element is accepted.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class BvgLppPeriodSalary : InstitutionSalary, IInsuranceSalary
	{
		#region Constructors

		public BvgLppPeriodSalary(XElement element) : base(element)
		{
		}

		public BvgLppPeriodSalary(XElement element, BrirelioVersion version) : base(element, version)
		{
		}


		#endregion
		
		public override DomainId DomainId { get { return DomainId.BvgLpp; } }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.BvgLppPeriodSalary; }
		}
	}
}
