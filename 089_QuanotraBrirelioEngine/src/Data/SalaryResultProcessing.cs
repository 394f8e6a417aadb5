/*
 * Salary result for a request still being processed. It keeps the notifications group and an
 * optional expected availability date, and Type reports Processing.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class SalaryResultProcessing : SalaryResult
	{
		public SalaryResultProcessing(Sb.INotificationsGroup notifications, DateTime? expectedAvailabilityDate)
			: base(notifications)
		{
			// Null means no expected date was supplied.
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
