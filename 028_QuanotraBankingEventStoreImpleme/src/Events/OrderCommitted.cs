/*
 * Event recording that an order was committed, carrying the order's GUID and a date that are both
 * set once at construction.
 */
using System;

using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
	internal class OrderCommitted : DomainEvent, IOrderCommitted
	{
		/// <summary>
		/// Neither argument is checked before it is stored.
		/// </summary>
		public OrderCommitted(Guid orderId, DateTime date) 
			: base("OrderCommitted", 1)
		{
			this.OrderId = orderId;
			this.Date = date;
		}


		public Guid									OrderId
		{
			get;
		}

		public DateTime								Date
		{
			get;
		}

	}
}
