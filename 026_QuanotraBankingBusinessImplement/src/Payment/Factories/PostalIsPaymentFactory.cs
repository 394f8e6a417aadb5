/*
 * Builds a PostalIs atomic payment by delegating to IAtomicPaymentFactory. The creditor party is
 * assembled from the name, the address and an account created from the postal account number.
 * Remittance information is built from the creditor reference, the communication and the
 * accounting text. Currency comes from the caller. The local instrument is fixed to Ch02 and the
 * payment method to Trf.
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
    /// <summary>
    /// Builds a PostalIs payment, turning a bare postal account number into a creditor party.
    /// </summary>
    internal sealed class PostalIsPaymentFactory : IPostalIsPaymentFactory
    {
        #region - IPostalIsPaymentFactory Members -

        /// <summary>
        /// The parameter order must match the call in PaymentTypeFactory's PostalIs case, where
        /// creditorReference comes before communication. The two nulls after LocalInstruments.Ch02
        /// sit where SepaPaymentFactory passes a charge bearer and a service level, so this payment
        /// carries neither.
        /// </summary>
        public IAtomicPayment Create(
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            string creditorName,
            IAddress creditorAddress,
            string creditorPostalAccount,
            decimal? amount,
            string currency,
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
            // The type is stored as the enum name text, so renaming PaymentType.PostalIs changes the
            // stored value.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(
                identification,
                customIdentification,
                PaymentType.PostalIs.ToString(),
                ibanAccountId,
                isSalary,
                InterfaceProvider.Provide<IPartyFactory>().Create(
                    creditorName,
                    creditorAddress,
                    InterfaceProvider.Provide<IAccountFactory>().CreateFromNumber(creditorPostalAccount),
                    null
                    ),
                amount,
                currency,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(
                    creditorReference,
                    communication,
                    accountingText
                    ),
                requestedExecutionDate,
                LocalInstruments.Ch02,
                null,
                null,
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
