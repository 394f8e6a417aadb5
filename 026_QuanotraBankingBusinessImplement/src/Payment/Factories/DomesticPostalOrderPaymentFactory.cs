/*
 * Builds a domestic postal order atomic payment. It fixes the currency to the SwissFranc code, the
 * local instrument to Cpp and the method to cheque, and builds the creditor party from a name and
 * address.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticPostalOrderPaymentFactory : IDomesticPostalOrderPaymentFactory
    {
        /// <summary>
        /// There is no currency parameter because the currency is fixed below, so callers cannot
        /// send a postal order in another currency through this method.
        /// </summary>
        public IAtomicPayment Create
        (
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            string creditorName,
            IAddress creditorAddress,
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
            // The enum name becomes the stored type string, which must parse back to PaymentType
            // in the generator.
            var paymentType = PaymentType.DomesticPostalOrder;

            // Cpp is the one local instrument the generator writes as LclInstrm/Cd rather than
            // Prtry, so this type's instrument ends up under Cd. The party factory receives only
            // the name and address; its last two slots stay default.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create
            (
                identification,
                customIdentification,
                paymentType.ToString(),
                ibanAccountId,
                isSalary,
                InterfaceProvider.Provide<IPartyFactory>().Create(creditorName, creditorAddress, default, default),
                amount,
                CurrencyCodes.SwissFranc,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(creditorReference, communication, accountingText),
                requestedExecutionDate,
                LocalInstruments.Cpp,
                default,
                default,
                PaymentMethods.Chk,
                reason,
                additionalPayload,
                accountingAccount,
                customAccountingAccount,
                dynamicFields
            );
        }
    }
}
