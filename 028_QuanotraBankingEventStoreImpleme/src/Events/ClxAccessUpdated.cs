/*
 * Describes a Clx access, tagged ClxAccessUpdated, with two string-keyed dictionaries. One maps
 * each key to a DateTime, and the other maps each key to a sequence of IClxReportId values.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Clx;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ClxAccessUpdated : DomainEvent, IClxAccessUpdated
    {
        public ClxAccessUpdated(
            Guid id,
            DateTime creationDate,
            int version,
            Guid accessId,
            Dictionary<string, DateTime> lastSynchronizationDates,
            Dictionary<string, IEnumerable<IClxReportId>> reportIds
        )
            : base(id, "ClxAccessUpdated", creationDate, version)
        {
            AccessId = accessId;
            // Both dictionaries are stored by reference, so later changes made through the
            // caller's references appear here. Nothing requires the two to share the same keys.
            LastSynchronizationDates = lastSynchronizationDates;
            ReportIds = reportIds;
        }

        public Guid AccessId { get; }

        public Dictionary<string, DateTime> LastSynchronizationDates { get; }

        public Dictionary<string, IEnumerable<IClxReportId>> ReportIds { get; }

        public const int SupportedVersion = 1;
    }
}
