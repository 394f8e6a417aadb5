/*
 * Success result that also carries the institution of a quittance without completion. Its Type
 * stays Success, inherited from the base class.
 */
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public class SalaryQuittanceWithoutCompletion
		: SalaryResultSuccess
	{
		public SalaryQuittanceWithoutCompletion(Quanotra.Brirelio.Model.INotificationsGroup notifications, Institution institution)
			: base (notifications)
		{
			this.institution = institution;
		}

		public Institution Institution
		{
			get
			{
				return this.institution;
			}
		}
		
		
		private readonly Institution institution;
	}
}
