/*
 * Success result that also carries the AhvAvs institution and the time up to which changes were
 * considered. The notifications go to the base class, and the other two values are stored
 * read-only and returned exactly as given.
 */
using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{

	public class AhvAvsSalaryResultSuccess
		: SalaryResultSuccess
	{
		public AhvAvsSalaryResultSuccess(INotificationsGroup notifications, AhvAvs institution, DateTime changesConsideredUpTo)
			: base (notifications)
		{
			this.institution = institution;
			this.changesConsideredUpTo = changesConsideredUpTo;
		}

		public AhvAvs Institution
		{
			get
			{
				return this.institution;
			}
		}

		public DateTime ChangesConsideredUpTo
		{
			get
			{
				return this.changesConsideredUpTo;
			}
		}

		
		private readonly AhvAvs institution;
		private readonly DateTime changesConsideredUpTo;
	}

}
