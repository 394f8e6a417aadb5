/*
 * Event carrying a batch of newly created status reports under a fixed event name.
 */
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
	internal class StatusReportsCreated : DomainEvent, IStatusReportsCreated
	{
		public StatusReportsCreated(IStatusReport[] reports) 
			: base("StatusReportsCreated", 1)
		{
			// Stores the caller's array itself, not a copy, so later changes to its elements show
			// through.
			this.Reports = reports;
		}


		public IStatusReport[]						Reports
		{
			get;
		}
	}
}
