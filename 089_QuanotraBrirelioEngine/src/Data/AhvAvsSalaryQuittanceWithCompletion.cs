/*
 * Narrows the completion quittance result to an AhvAvs institution and passes both arguments
 * unchanged to the base class.
 */
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public class AhvAvsSalaryQuittanceWithCompletion
		: SalaryQuittanceWithCompletion
	{
		public AhvAvsSalaryQuittanceWithCompletion(Quanotra.Brirelio.Model.INotificationsGroup notifications, AhvAvs institution)
			: base (notifications, institution)
		{
		}
	}
}
