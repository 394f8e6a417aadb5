/*
 * Picks a payment type by testing rules in a fixed order, where the first match wins. A reference
 * number means ISR whatever the currency. A foreign currency then splits on the creditor into
 * International or DomesticForeignCurrency. A foreign creditor with euro and IsSepa gives Sepa,
 * and otherwise International. Everything left, including euro to a CH creditor, is Domestic.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Base.Config;


namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal sealed class PaymentTypeGuesser : IPaymentTypeGuesser
    {
        public PaymentTypes Guess(IUserConfig config, IAtomicPayment payment)
        {
            if(payment.IsIsr())
            {
                return PaymentTypes.Isr;
            }

            if(payment.Currency.IsForeignCurrency())
            {
                if(payment.Creditor.IsForeign())
                {
                    return PaymentTypes.International;
                }
                else
                {
                    return PaymentTypes.DomesticForeignCurrency;
                }
            }

            if(payment.Creditor.IsForeign())
            {
                if(payment.Currency.IsEuro() && payment.Creditor.IsSepa())
                {
                    return PaymentTypes.Sepa;
                }
                else
                {
                    return PaymentTypes.International;
                }
            }

            return PaymentTypes.Domestic;
        }


    }


}
