/*
 * Builds one payment from all of its parts, including creditor, amount, remittance data, execution
 * date, accounting accounts and dynamic fields, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Dynamic;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IAtomicPaymentFactory : IJsonSerializable<IAtomicPayment>
    {
        /// <summary>
        /// Amount and requested execution date are nullable; status and validation are not
        /// parameters here.
        /// </summary>
        IAtomicPayment Create(string identification, string customIdentification, string type, Guid ibanAccountId,
            bool isSalary, IParty creditor, decimal? amount, string currency, IRemittanceInformation remittanceInformation,
            DateTime? requestedExecutionDate, string localInstrument, string chargeBearer, string serviceLevel,
            string paymentMethod, string reason, string additionalPayload, string accountingAccount,
            string customAccountingAccount, Dictionary<string, IDynamicField> dynamicFields);
    }
}
