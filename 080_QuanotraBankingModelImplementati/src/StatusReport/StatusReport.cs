/*
 * Holds a status report as get-only values: an order id, a payment identification, a report type,
 * messages and fields.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.Model.Implementation.StatusReport
{
	internal class StatusReport : IStatusReport
	{
		public StatusReport(Guid orderId, string paymentIdentification, StatusReportTypes type,
			IEnumerable<IStatusReportMessage> messages, IEnumerable<string> fields)
		{
			this.OrderId = orderId;
			this.PaymentIdentification = paymentIdentification;
			this.Type = type;
			// This constructor stores whatever it receives, null included;
			// StatusReportFactory.Create is what replaces null sequences with empty lists.
			this.Messages = messages;
			this.Fields = fields;
		}

		public Guid OrderId { get; }

		public string PaymentIdentification { get; }

		public StatusReportTypes Type { get; }

		public IEnumerable<IStatusReportMessage> Messages { get; }

		public IEnumerable<string> Fields { get; }
	}
}
