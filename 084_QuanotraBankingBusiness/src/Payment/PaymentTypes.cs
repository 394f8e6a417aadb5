/*
 * Declares a contract that picks one payment type for a single atomic payment under a user
 * configuration.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Payment
{
    public interface IPaymentTypeGuesser
    {
        PaymentTypes Guess(IUserConfig config, IAtomicPayment payment);
    }

    /// <summary>
    /// Implicit values run from BankIs as 0 to Sepa as 8.
    /// </summary>
    public enum PaymentTypes
    {
        BankIs,
        Cheque,
        DomesticForeignCurrency,
        Domestic,
        DomesticPostalOrder,
        International,
        Isr,
        PostalIs,
        Sepa,
    }
}
