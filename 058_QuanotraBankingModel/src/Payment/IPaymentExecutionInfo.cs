/*
 * Adds an optional booking date and change type to IPaymentInfo.
 */
using System;

namespace Quanotra.Banking.Model.Payment
{
    public interface IPaymentExecutionInfo : IPaymentInfo
    {
        DateTime? BookingDate { get; }

        ExecutionChangeType? ChangeType { get; }
    }
}
