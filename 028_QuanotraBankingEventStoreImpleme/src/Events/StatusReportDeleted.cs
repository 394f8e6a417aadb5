/*
 * Event carrying the string payment id of a deleted status report, fixed at construction.
 */
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
	internal class StatusReportDeleted : DomainEvent, IStatusReportDeleted
	{
		public StatusReportDeleted(string paymentId)
			: base("StatusReportDeleted", 1)
		{
			// A null or empty id is kept as given.
			this.PaymentId = paymentId;
		}


		public string								PaymentId
		{
			get;
		}
	}
}
