/*
 * Contract for building CLX access records from their identity, client, contract, synchronization
 * dates and report id lists, for comparing two of them, and for JSON conversion.
 */
using Quanotra.Banking.Base.Json;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Clx.Factories
{
    public interface IClxAccessFactory : IJsonSerializable<IClxAccess>
    {
        IClxAccess Create(Guid identification, string clientId, string contractNumber,
            Dictionary<string, DateTime> lastSynchronizationDates, Dictionary<string, IEnumerable<IClxReportId>> reportIds);

        bool AreEqual(IClxAccess access1, IClxAccess access2);
    }
}
