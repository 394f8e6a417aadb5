/*
 * Immutable result for one status entry. The parsers set OrderId to the original message GUID,
 * PaymentIdentification to a transaction or end-to-end id, and Type from the status code, and add
 * the reason messages, the flattened reference fields and the source file name.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal class StatusReport
    {
        public StatusReport(Guid orderId, string paymentIdentification, StatusReportTypes type, IEnumerable<StatusReportMessage> messages, Dictionary<string, string> fields, string fileName)
        {
            OrderId = orderId;
            PaymentIdentification = paymentIdentification;
            Type = type;
            Messages = messages;
            Fields = fields;
            FileName = fileName;
        }

        public Guid OrderId { get; }
        public string PaymentIdentification { get; }
        public StatusReportTypes Type { get; }
        public IEnumerable<StatusReportMessage> Messages { get; }
        public Dictionary<string, string> Fields { get; }
        public string FileName { get; }
    }
}
