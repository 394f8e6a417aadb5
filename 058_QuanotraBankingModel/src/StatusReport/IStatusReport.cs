/*
 * Read-only status report contracts: a report ties an order Guid and payment identification to an
 * Accepted or Rejected outcome, with optional messages and fields, each message pairing
 * information text with a code.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.StatusReport
{
    public interface IStatusReport
    {
        Guid OrderId { get; }
        string PaymentIdentification { get; }
        StatusReportTypes Type { get; }
        IEnumerable<IStatusReportMessage> Messages { get; }
        IEnumerable<string> Fields { get; }
    }
    public interface IStatusReportMessage
    {
        string Information { get; }
        string Code { get; }
    }
    /// <summary>
    /// The explicit values fix the numeric form, so Accepted stays 0 and Rejected 1 even if the
    /// members are reordered.
    /// </summary>
    public enum StatusReportTypes
    {
        Accepted = 0,
        Rejected = 1
    }
}
