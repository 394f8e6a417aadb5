/*
 * Salary result for a failed request. It keeps the notifications group and the converted error,
 * and Type reports Error.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class SalaryResultError : SalaryResult
	{
		public SalaryResultError(Sb.INotificationsGroup notifications, Error error)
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
