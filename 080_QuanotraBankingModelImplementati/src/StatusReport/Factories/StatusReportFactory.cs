/*
 * Creates status reports and registers, in the Factory base, a converter pairing
 * IStatusReportMessage with StatusReportMessage, the element type of StatusReport.Messages.
 */
using Quanotra.Banking.Base.Json;
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Model.StatusReport.Factories;

namespace Quanotra.Banking.Model.Implementation.StatusReport.Factories
{
	internal class StatusReportFactory : Factory<IStatusReport, StatusReport>, IStatusReportFactory, IJsonSerializable<IStatusReport>
	{
		public StatusReportFactory() : base(new InterfaceConverter<IStatusReportMessage, StatusReportMessage>())
		{
		}

		public IStatusReport Create(Guid orderId, string paymentIdentification, StatusReportTypes type,
			IEnumerable<IStatusReportMessage> messages = null, IEnumerable<string> fields = null)
		{
			// Null messages or fields become new empty lists, so for example Create(id, "X", type)
			// yields a report whose two collections are empty rather than null.
			return new StatusReport(orderId, paymentIdentification, type, messages ?? new List<IStatusReportMessage>(), fields ?? new List<string>());
		}
	}
}
