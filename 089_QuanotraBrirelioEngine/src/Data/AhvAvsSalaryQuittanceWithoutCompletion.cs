/*
 * Narrows the non-completion quittance result to an AhvAvs institution and passes both arguments
 * unchanged to the base class.
 */
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public class AhvAvsSalaryQuittanceWithoutCompletion
		: SalaryQuittanceWithoutCompletion
	{
		public AhvAvsSalaryQuittanceWithoutCompletion(INotificationsGroup notifications, AhvAvs institution)
			: base (notifications, institution)
		{
		}
	}
}
