/*
 * Builds a Sepa atomic payment through IAtomicPaymentFactory. The currency is always euro, the
 * charge bearer Slev, the service level Sepa and the payment method Trf, and no local instrument
 * is set. The creditor party is passed through exactly as given. Remittance information is built
 * from the creditor reference, the communication and the accounting text.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class SepaPaymentFactory : ISepaPaymentFactory
    {
        #region - ISepaPaymentFactory Members -

        /// <summary>
        /// There is no currency or charge bearer parameter, so no caller can change them. The type
        /// is stored as the enum name text, as in PostalIsPaymentFactory.
        /// </summary>
        public IAtomicPayment Create(
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            IParty creditor,
            decimal? amount,
            DateTime? requestedExecutionDate,
            string creditorReference,
            string communication,
            string reason,
            string accountingText,
            string additionalPayload,
            string accountingAccount,
            string customAccountingAccount,
            Dictionary<string, IDynamicField> dynamicFields
            )
        {
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(
                identification,
                customIdentification,
                PaymentType.Sepa.ToString(),
                ibanAccountId,
                isSalary,
                creditor,
                amount,
                CurrencyCodes.Euro,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(
                    creditorReference,
                    communication,
                    accountingText
                    ),
                requestedExecutionDate,
                null,
                ChargeBearers.Slev,
                ServiceLevels.Sepa,
                PaymentMethods.Trf,
                reason,
                additionalPayload,
                accountingAccount,
                customAccountingAccount,
                dynamicFields
                );
        }

        #endregion
    }
}
