using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Accident-insurance salary entry; it is one of the items a UvgLaaSalaryGroup enumerates from
	/// its UvgLaaSalary children.
	/// </summary>
	public class UvgLaaSalary : InstitutionSalary, IInsuranceSalary
	{
		public UvgLaaSalary(XElement element)
			: base (element)
		{
		}

		public UvgLaaSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgLaa;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.UvgLaaSalary;
			}
		}
	}
}
