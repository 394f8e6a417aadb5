/*
 * Salary model for the AhvAvs domain. Its receiver combines DomainId.AhvAvs with the institution
 * reference inherited from InstitutionSalary. It accepts only an AhvAvsSalary root element.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsSalary : InstitutionSalary, IInsuranceSalary
	{
		#region Constructors

		public AhvAvsSalary(XElement element) : base(element)
		{
		}

		public AhvAvsSalary(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		#endregion
		
		public override DomainId DomainId { get { return DomainId.AhvAvs; } }

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.AhvAvsSalary; }
		}
	}
}
