/*
 * Builds base payment info: payment id, custom id, optional execution date, IBAN and its title,
 * communication, accounting account and reconciliation flag.
 */
using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IPaymentInfoFactory : IJsonSerializable<IPaymentInfo>
    {
        IPaymentInfo Create(string paymentId,
            string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle,
            string communication, string accountingAccount, bool? ibanReconciliationEnabled);
    }
}
