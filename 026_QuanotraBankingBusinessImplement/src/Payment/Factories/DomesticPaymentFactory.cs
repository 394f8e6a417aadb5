/*
 * Builds a domestic transfer atomic payment with no local instrument and no charge bearer. Its
 * remittance information is built from the creditor reference, communication and accounting text.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticPaymentFactory : IDomesticPaymentFactory
    {
        /// <summary>
        /// There is no charge bearer parameter, so ChrgBr in the generated XML comes only from the
        /// override passed at generation time, or is empty when there is none.
        /// </summary>
        public IAtomicPayment Create
        (
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            IParty creditor,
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
            // The enum name is stored as the type string and parsed back by the transaction
            // generator.
            var paymentType = PaymentType.Domestic;

            // Three default slots follow the execution date: local instrument, charge bearer and
            // the slot after it. With a creditor reference present, the generator types it SCOR
            // and moves the communication into AddtlRmtInf instead of Ustrd.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create
            (
                identification,
                customIdentification,
                paymentType.ToString(),
                ibanAccountId,
                isSalary,
                creditor,
                amount,
                currency,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(creditorReference, communication, accountingText),
                requestedExecutionDate,
                default,
                default,
                default,
                PaymentMethods.Trf,
                reason,
                additionalPayload,
                accountingAccount,
                customAccountingAccount,
                dynamicFields
            );
        }
    }
}
