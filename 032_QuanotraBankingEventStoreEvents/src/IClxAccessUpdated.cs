/*
 * Event contract for an access Guid with two separate string-keyed dictionaries, one of
 * synchronization dates and one of report id collections. Their key sets need not match.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Clx;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IClxAccessUpdated : IDomainEvent
	{
		Guid AccessId { get; }

		Dictionary<string, DateTime> LastSynchronizationDates { get; }

		Dictionary<string, IEnumerable<IClxReportId>> ReportIds { get; }
	}
}
