using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Supplementary accident salary entry; it is one of the items a UvgzLaacSalaryGroup enumerates
	/// from its UvgzLaacSalary children.
	/// </summary>
	public class UvgzLaacSalary : InstitutionSalary, IInsuranceSalary
	{
		public UvgzLaacSalary(XElement element)
			: base (element)
		{
		}

		public UvgzLaacSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgzLaac;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.UvgzLaacSalary;
			}
		}
	}
}
