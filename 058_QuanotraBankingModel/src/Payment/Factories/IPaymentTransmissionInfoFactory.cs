/*
 * Builds transmission info from the same leading parameters as IPaymentInfoFactory, plus an
 * optional transmission status, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IPaymentTransmissionInfoFactory : IJsonSerializable<IPaymentTransmissionInfo>
    {
        IPaymentTransmissionInfo Create(string paymentId,
            string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication,
            string accountingAccount, bool? ibanReconciliationEnabled, TransmissionStatus? transmissionStatus);
    }
}
