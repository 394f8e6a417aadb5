/*
 * Translates the integer result code of the IBAN kernel into an IbanResolutionStatus. Codes 1 to
 * 5, 8 and 9 map to the IBAN variants labelled valid, and the listed codes from 10 upward map to
 * failure reasons. BankRegistry calls this for every kernel result, so an unmapped code stops
 * resolution with an exception rather than producing a status.
 */
namespace Quanotra.Pay.SixIbanTool
{
    using System;

    internal static class BankResolver
    {
        public static IbanResolutionStatus ToStatus(int code)
        {
            switch (code)
            {
                // IBAN

                // Valid

                case 1:
                    return IbanResolutionStatus.IbanStructuredStrictOldSinglePayment;
                case 2:
                    return IbanResolutionStatus.IbanNonStructuredStrictOldSinglePayment;
                case 3:
                    return IbanResolutionStatus.IbanStructuredStrictQR;
                case 4:
                    return IbanResolutionStatus.IbanStructuredStrictMultiplePayment;
                case 5:
                    return IbanResolutionStatus.IbanNonStructuredStrictMultiplePayment;
                case 8:
                    return IbanResolutionStatus.IbanStructuredStrictCreditMemo;
                case 9:
                    return IbanResolutionStatus.IbanNonStructuredStrictCreditMemo;

                // Invalid

                case 10:
                    return IbanResolutionStatus.AccountNumberMalformed;
                case 11:
                    return IbanResolutionStatus.BankUnknown;
                case 12:
                    return IbanResolutionStatus.BankAccountUnknown;
                case 20:
                    return IbanResolutionStatus.InvalidBankEntry;
                case 21:
                    return IbanResolutionStatus.StructuredTooSmall;
                case 22:
                    return IbanResolutionStatus.StructuredTooLarge;
                case 23:
                    return IbanResolutionStatus.IncoherentStructure;
                case 25:
                    return IbanResolutionStatus.MissingPC;
                case 26:
                    return IbanResolutionStatus.CreditAddressWithComment;
                case 27:
                    return IbanResolutionStatus.CheckSumIncorrect;
                default:
                    // For example, codes 6, 7 and 24 reach this branch, and the message includes
                    // the code.
                    throw new InvalidOperationException(string.Format("IBANKernel returned unexpected code {0}", code));

                // This switch section will most definitely throw an exception if the underlying kernel is updated
                // One should therefore update it with care to catch these errors
            }
        }
    }
}
