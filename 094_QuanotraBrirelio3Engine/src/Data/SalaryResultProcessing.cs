/*
 * Salary outcome with Type fixed to Processing, holding notifications and an optional expected
 * availability date.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;

	public sealed class SalaryResultProcessing : SalaryResult
	{
		public SalaryResultProcessing(Notifications notifications, DateTime? expectedAvailabilityDate)
			: base(notifications)
		{
			// A null date means no estimate was supplied; the value is stored as given.
			this.expectedAvailabilityDate = expectedAvailabilityDate;
		}

		public override SalaryResultType Type
		{
			get
			{
				return SalaryResultType.Processing;
			}
		}

		public DateTime? ExpectedAvailabilityDate
		{
			get
			{
				return this.expectedAvailabilityDate;
			}
		}

		private readonly DateTime? expectedAvailabilityDate;
	}
}
