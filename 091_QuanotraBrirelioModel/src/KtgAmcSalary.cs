using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Sickness-insurance salary entry; it is one of the items a KtgAmcSalaryGroup enumerates from
	/// its KtgAmcSalary children.
	/// </summary>
	public class KtgAmcSalary : InstitutionSalary, IInsuranceSalary
	{
		public KtgAmcSalary(XElement element)
			: base (element)
		{
		}

		public KtgAmcSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.KtgAmc;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.KtgAmcSalary;
			}
		}
	}
}
