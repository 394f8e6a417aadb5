/*
 * Salary result reporting that the data release is missing. It carries only the notifications
 * group, and Type reports DataReleaseMissing.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class SalaryResultDataReleaseMissing : SalaryResult
	{
		public SalaryResultDataReleaseMissing(Sb.INotificationsGroup notifications)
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
