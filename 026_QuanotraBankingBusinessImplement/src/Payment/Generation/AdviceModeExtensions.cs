/*
 * Translates between the AdviceMode enum and the three-letter debit-advice codes NOA, SIA, CWD and
 * CND, in both directions. The parsing direction is how a textual debit-advice setting read by
 * PainConverterExtensions becomes an AdviceMode.
 */
using System;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal static class AdviceModeExtensions
    {
        /// <summary>
        /// Any enum value outside the four listed cases yields null rather than a code, so callers
        /// must handle a missing code.
        /// </summary>
        public static string Convert(this AdviceMode mode)
        {
            switch (mode)
            {
                case AdviceMode.NoAdvice:
                    return "NOA";
                case AdviceMode.SingleAdvice:
                    return "SIA";
                case AdviceMode.CollectiveAdviceWithDetails:
                    return "CWD";
                case AdviceMode.CollectiveAdviceWithNoDetails:
                    return "CND";
                default:
                    return null;
            }
        }

        public static AdviceMode? ToAdviceMode(this string mode)
        {
            if (string.IsNullOrWhiteSpace(mode))
            {
                return null;
            }

            // Matching is case-insensitive: "sia" and "SIA" both give SingleAdvice. Blank or
            // unrecognised text gives null and never throws.
            switch (mode.ToUpperInvariant())
            {
                case "NOA":
                    return AdviceMode.NoAdvice;
                case "SIA":
                    return AdviceMode.SingleAdvice;
                case "CWD":
                    return AdviceMode.CollectiveAdviceWithDetails;
                case "CND":
                    return AdviceMode.CollectiveAdviceWithNoDetails;
                default:
                    return null;
            }
        }
    }
}
