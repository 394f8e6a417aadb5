using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Family-allowance salary entry; it is one of the items a FakCafSalaryGroup enumerates from
	/// its FakCafSalary children.
	/// </summary>
	public class FakCafSalary : InstitutionSalary, IInsuranceSalary
	{
		public FakCafSalary(XElement element)
			: base (element)
		{
		}

		public FakCafSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.FakCaf;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.FakCafSalary;
			}
		}
	}
}
