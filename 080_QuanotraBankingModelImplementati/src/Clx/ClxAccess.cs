/*
 * Mutable per-contract state for a client: last synchronization dates keyed by IBAN plus service
 * type, and lists of report ids keyed by IBAN. The dictionaries passed to the constructor are
 * stored and modified in place, so the caller's dictionaries see every change. Report id lists are
 * rebuilt through lazy LINQ operators on each add or remove.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Model.Implementation.Clx
{

    internal class ClxAccess : IClxAccess
    {
        #region Constructor
        public ClxAccess(Guid identification, string clientId, string contractNumber, Dictionary<string, DateTime> lastSynchronizationDates, Dictionary<string, IEnumerable<IClxReportId>> reportIds)
        {
            this.Identification = identification;
            this.ClientId = clientId;
            this.ContractNumber = contractNumber;
            this.LastSynchronizationDates = lastSynchronizationDates;
            this.ReportIds = reportIds;
        }
        #endregion

        #region Public Properties
        public Guid Identification { get; }
        public string ClientId { get; }
        public string ContractNumber { get; }
        #endregion

        #region Public Methods
        #region Synchronization Date
        public void SetSynchronizationDate(string iban, ServiceType serviceType, DateTime date)
        {
            // The key is the IBAN with the enum's string form appended and no separator. The same
            // IBAN and service type must therefore be used to read the date back; an existing key
            // is overwritten and a missing one is added.
            var key = $"{iban}{serviceType}";
            if (this.LastSynchronizationDates.ContainsKey(key)) { this.LastSynchronizationDates[key] = date; }
            else { this.LastSynchronizationDates.Add(key, date); }
        }

        /// <summary>
        /// Returns null rather than throwing when no date has been recorded for that key.
        /// </summary>
        public DateTime? GetSynchronizationDate(string iban, ServiceType serviceType)
        {
            var key = $"{iban}{serviceType}";
            if (this.LastSynchronizationDates.ContainsKey(key)) { return this.LastSynchronizationDates[key]; }
            else { return null; }
        }
        #endregion

        #region Fetched Files List
        public void AddReportId(string iban, IClxReportId reportId)
        {
            // Concat is lazy, so each add stores a query over the previous sequence rather than a
            // materialized list. A long run of adds builds a nested chain that is evaluated on
            // every enumeration.
            if (this.ReportIds.ContainsKey(iban)) { this.ReportIds[iban] = this.ReportIds[iban].Ensure().Concat(new List<IClxReportId> { reportId }); }
            else { this.ReportIds.Add(iban, new List<IClxReportId> { reportId }); }
        }
        public void RemoveReportIds(string iban, params IClxReportId[] reportIds)
        {
            // Unknown IBANs are ignored. Removal is keyed on the ReportId string, so DeleteLink
            // plays no part in matching.
            if (this.ReportIds.ContainsKey(iban)) { this.ReportIds[iban] = this.ReportIds[iban].Ensure().ExceptBy(reportIds, reportId => reportId.ReportId); }
        }
        public IEnumerable<IClxReportId> GetReportIds(string iban)
        {
            // An unknown IBAN yields a new empty list rather than null.
            if (this.ReportIds.ContainsKey(iban)) { return this.ReportIds[iban].Ensure(); }
            else return new List<IClxReportId>();
        }
        #endregion
        #endregion

        #region Internal Properties
        public Dictionary<string, DateTime> LastSynchronizationDates { get; }
        public Dictionary<string, IEnumerable<IClxReportId>> ReportIds { get; }
        #endregion
    }
}
