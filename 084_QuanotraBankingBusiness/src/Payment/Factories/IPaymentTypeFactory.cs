/*
 * Declares enriching an IAtomicPayment with information for a given PaymentType.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IPaymentTypeFactory
    {
        IAtomicPayment AddTypeInformation(PaymentType paymentType, IAtomicPayment payment);
    }
}
