/*
 * Event carrying a batch of updated status reports, shaped like the created-reports event.
 */
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
	internal class StatusReportsUpdated : DomainEvent, IStatusReportsUpdated
	{
		public StatusReportsUpdated(IStatusReport[] reports) 
			: base("StatusReportsUpdated", 1)
		{
			// The array is kept by reference, and a null or empty array passes unchecked.
			this.Reports = reports;
		}


		public IStatusReport[]						Reports
		{
			get;
		}
	}
}
