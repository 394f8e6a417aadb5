/*
 * Salary outcome with Type fixed to DataReleaseMissing, holding nothing beyond the notifications
 * kept by the base class.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class SalaryResultDataReleaseMissing : SalaryResult
	{
		public SalaryResultDataReleaseMissing(Notifications notifications)
			: base(notifications)
		{
		}

		public override SalaryResultType Type
		{
			get
			{
				return SalaryResultType.DataReleaseMissing;
			}
		}
	}
}
