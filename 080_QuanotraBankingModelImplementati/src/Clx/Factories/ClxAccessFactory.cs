/*
 * Factory that builds access records from raw values and compares two records field by field. Its
 * constructor gives the Factory base a converter that pairs IClxReportId with ClxReportId.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Model.Clx.Factories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Model.Implementation.Clx.Factories
{

    internal class ClxAccessFactory : Factory<IClxAccess, ClxAccess>, IClxAccessFactory, IJsonSerializable<IClxAccess>
    {
        #region Constructor
        public ClxAccessFactory() : base(
            new InterfaceConverter<IClxReportId, ClxReportId>()
        ) { }
        #endregion

        #region Public Methods
        public IClxAccess Create(
            Guid identification,
            string clientId,
            string contractNumber,
            Dictionary<string, DateTime> lastSynchronizationDates,
            Dictionary<string, IEnumerable<IClxReportId>> reportIds)
        {
            return new ClxAccess(
                identification,
                clientId,
                contractNumber,
                lastSynchronizationDates,
                reportIds);
        }

        /// <summary>
        /// Identification is not compared, so two records with different ids but equal client,
        /// contract, dates and report ids count as equal. Date entries are compared with
        /// SequenceEqual in enumeration order, so equal contents that enumerate in a different
        /// order return false.
        /// </summary>
        public bool AreEqual(IClxAccess access1, IClxAccess access2)
        {
            if (access1.ClientId != access2.ClientId || access1.ContractNumber != access2.ContractNumber)
            {
                return false;
            }
            if (!access1.LastSynchronizationDates.SequenceEqual(access2.LastSynchronizationDates))
            {
                return false;
            }
            // Equal counts, plus every key of access1 being present in access2, means the two key
            // sets match exactly.
            if (access1.ReportIds.Count != access2.ReportIds.Count)
            {
                return false;
            }
            foreach (var key in access1.ReportIds.Keys)
            {
                // Report ids are compared by their values (ReportId, DeleteLink) and in order.
                if (!access2.ReportIds.ContainsKey(key) || !access1.ReportIds[key].Ensure().Select(id => (id.ReportId, id.DeleteLink)).SequenceEqual(access2.ReportIds[key].Ensure().Select(id => (id.ReportId, id.DeleteLink))))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
