using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	
	public class SalaryResultSuccess
		: SalaryResult
	{
		public SalaryResultSuccess(INotificationsGroup notifications)
			: base (notifications)
		{
		}

		/// <summary>
		/// Gets the type of the result.
		/// </summary>
		/// <value>The type of the result..</value>
		public override SalaryResultType Type
		{
			get
			{
				return SalaryResultType.Success;
			}
		}
	}
}
