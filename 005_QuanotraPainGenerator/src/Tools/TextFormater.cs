/*
 * Turns ints, booleans, decimals, dates and the credit-transfer enums into the exact text of
 * pain.001 elements. Numbers and dates always use the invariant culture, so the machine's locale
 * can't change separators or digits. Enum values outside the mapped cases throw
 * NotImplementedException.
 */
namespace Quanotra.Pain.Generator.Tools
{
    using System;
    using System.Globalization;
    using Quanotra.Pain.Generator.CreditTransfer;

    /// <summary>
    /// Turns values into the text written in pain.001 elements.
    /// </summary>
    public static class TextFormater
    {
        public static string GetText(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetText(bool value)
        {
            // Lowercase literals, because bool.ToString would give "True" and "False", which XML
            // Schema booleans don't accept.
            return value ? "true" : "false";
        }

        public static string GetText(decimal value)
        {
            // Always exactly two decimals, rounded, with a '.' separator and no grouping: 12.345m
            // gives "12.35" and 1234.5m gives "1234.50".
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static string GetText(Date date, bool withTime)
        {
            // The quoted 'T' is a literal separator between date and time; HH is a 24-hour clock,
            // and no zone is written.
            return date.Value.ToString(withTime ? "yyyy-MM-dd'T'HH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string GetText(PaymentMethod value)
        {
            // Writes the enum member's name exactly as declared.
            return value.ToString();
        }

        public static string GetText(ChargeBearer value)
        {
            switch (value)
            {
                case ChargeBearer.BorneByDebtor: return "DEBT";
                case ChargeBearer.BorneByCreditor: return "CRED";
                case ChargeBearer.Shared: return "SHAR";
                case ChargeBearer.Slev: return "SLEV";
                default: throw new NotImplementedException();
            }
        }

        public static string GetText(PaymentPurpose value)
        {
            switch (value)
            {
                case PaymentPurpose.Salary: return "SALA";
                case PaymentPurpose.Pension: return "PENS";
                default: throw new NotImplementedException();
            }
        }

        public static string GetText(DebitAdvice value)
        {
            switch (value)
            {
                case DebitAdvice.NoAdvice: return "NOA";
                case DebitAdvice.SingleAdvice: return "SIA";
                default: throw new NotImplementedException();
            }
        }
    }
}
