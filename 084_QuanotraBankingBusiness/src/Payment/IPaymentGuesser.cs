/*
 * Declares the ten payment kinds and the inference helpers: choosing a PaymentType for a payment,
 * and returning an institution with a guessed bank code type or a party with a guessed country. It
 * also turns a batch booking flag and an advice mode into a consistent pair, which comes back as a
 * tuple.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Business.Payment
{
    public enum PaymentType
    {
        BankIs,
        Cheque,
        DomesticForeignCurrency,
        Domestic,
        DomesticQrIban,
        DomesticPostalOrder,
        International,
        Isr,
        PostalIs,
        Sepa,
    }

    public interface IPaymentGuesser
    {
        PaymentType GuessType(IUserConfig config, IAtomicPayment payment);

        IFinancialInstitution WithGuessedBankCodeType(IUserConfig config, IFinancialInstitution institution, string iban, PaymentType? paymentType);
        IParty WithGuessedCountry(IUserConfig config, IParty party);

        Tuple<bool, AdviceMode> GuessConsistentBatchBookingAdviceMode(bool batchBooking, AdviceMode adviceMode, bool isSalary);
    }
}
