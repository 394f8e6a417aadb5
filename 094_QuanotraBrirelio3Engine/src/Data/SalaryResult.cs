/*
 * Base for salary query outcomes: each variant carries notifications, stored as given, and names
 * itself through Type.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public abstract class SalaryResult
	{
		public SalaryResult(Notifications notifications)
		{
			this.notifications = notifications;
		}

		public Notifications Notifications
		{
			get
			{
				return this.notifications;
			}
		}

		public abstract SalaryResultType Type { get; }

		private readonly Notifications notifications;
	}
}
