/*
 * Salary outcome with Type fixed to Error; besides the base notifications it keeps an Error with
 * its message, detail, fault code and notification lists.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class SalaryResultError : SalaryResult
	{
		public SalaryResultError(Notifications notifications, Error error)
			: base(notifications)
		{
			this.error = error;
		}

		public override SalaryResultType Type
		{
			get
			{
				return SalaryResultType.Error;
			}
		}

		public Error Error
		{
			get
			{
				return this.error;
			}
		}

		private readonly Error error;
	}
}
