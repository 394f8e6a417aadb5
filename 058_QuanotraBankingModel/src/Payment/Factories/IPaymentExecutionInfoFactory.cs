/*
 * Builds execution info from the base payment info fields, in IPaymentInfoFactory order, followed
 * by an optional booking date and change type.
 */
using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IPaymentExecutionInfoFactory : IJsonSerializable<IPaymentExecutionInfo>
    {
        IPaymentExecutionInfo Create(string paymentId, string customIdentification,
            DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication,
            string accountingAccount, bool? ibanReconciliationEnabled, DateTime? bookingDate, ExecutionChangeType? changeType);
    }
}
