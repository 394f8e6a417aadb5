/*
 * Factory contracts for status reports and their messages; only the report factory also implements
 * IJsonSerializable.
 */
using Quanotra.Banking.Base.Json;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.StatusReport.Factories
{
    public interface IStatusReportFactory : IJsonSerializable<IStatusReport>
    {
        /// <summary>
        /// Messages and fields default to null when omitted, so a caller can pass just the order,
        /// payment identification and type.
        /// </summary>
        IStatusReport Create(Guid orderId, string paymentIdentification, StatusReportTypes type, IEnumerable<IStatusReportMessage> messages = null, IEnumerable<string> fields = null);
    }
    public interface IStatusReportMessageFactory
    {
        IStatusReportMessage Create(string info, string code);
    }
}
