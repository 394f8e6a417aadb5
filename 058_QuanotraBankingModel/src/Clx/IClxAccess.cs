/*
 * Describes a CLX access: its Guid identity, client id, contract number, and string-keyed
 * dictionaries of last synchronization dates and report id lists, with methods to set and read
 * dates and to add, remove and list report ids.
 */
using System;
using System.Collections.Generic;

using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Clx
{
    public interface IClxAccess
    {
        Guid Identification { get; }

        string ClientId { get; }

        string ContractNumber { get; }

        Dictionary<string, DateTime> LastSynchronizationDates { get; }

        Dictionary<string, IEnumerable<IClxReportId>> ReportIds { get; }

        /// <summary>
        /// Takes both an IBAN and a service type, whereas the exposed date dictionary is keyed by a
        /// single string.
        /// </summary>
        void SetSynchronizationDate(string iban, ServiceType serviceType, DateTime date);

        /// <summary>
        /// The nullable return means callers must handle a missing date.
        /// </summary>
        DateTime? GetSynchronizationDate(string iban, ServiceType serviceType);

        void AddReportId(string iban, IClxReportId reportId);

        void RemoveReportIds(string iban, params IClxReportId[] reportIds);

        IEnumerable<IClxReportId> GetReportIds(string iban);
    }
}
