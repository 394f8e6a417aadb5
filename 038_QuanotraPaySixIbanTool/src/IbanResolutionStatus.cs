/*
 * Outcomes of resolving an account; the members are ordered so that the successful conversions sit
 * in one contiguous range, which IsValid tests by comparison.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public enum IbanResolutionStatus
    {
        EmptyResult,

        // Valid kernel results
        IbanStructuredStrictOldSinglePayment,
        IbanNonStructuredStrictOldSinglePayment,
        IbanStructuredStrictQR,
        IbanStructuredStrictMultiplePayment,
        IbanNonStructuredStrictMultiplePayment,
        IbanStructuredStrictCreditMemo,
        IbanNonStructuredStrictCreditMemo,
        QrIban,
        /// <summary>
        /// Has value 9, just past QrIban, so IsValid reports false for it.
        /// </summary>
        BankResolvedByPC,

        // Failures
        AccountNumberMalformed,
        BankUnknown,
        BankAccountUnknown,
        InvalidBankEntry,
        StructuredTooSmall,
        StructuredTooLarge,
        IncoherentStructure,
        MissingPC,
        CreditAddressWithComment,
        CheckSumIncorrect,
        BankPCCodeUnknown,
    }

    public static class IbanResolutionStatusExtensions
    {
        /// <summary>
        /// True for the statuses that carry a converted IBAN (kernel codes 1 to 9, and QR-IBAN).
        /// </summary>
        public static bool IsValid(this IbanResolutionStatus status)
        {
            // Depends on member order: the range covers values 1 to 8, the seven Iban members plus
            // QrIban, while EmptyResult (0), BankResolvedByPC (9) and the failures (10 and up)
            // fall outside; inserting or reordering members changes the result.
            return status >= IbanResolutionStatus.IbanStructuredStrictOldSinglePayment && status <= IbanResolutionStatus.QrIban;
        }
    }
}
