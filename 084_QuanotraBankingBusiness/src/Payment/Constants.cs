/*
 * Exposes fixed code strings for payment orders as static get-only properties, grouped by the
 * field they fill: charge bearer, currency, local instrument, payment method and service level.
 * Each getter returns the same literal every time. They are not compile-time constants, though, so
 * they cannot be used as switch case labels.
 */
namespace Quanotra.Banking.Business.Payment
{
    public static class ChargeBearers
    {
        /// <summary>
        /// ISO 20022 charge bearer codes for debtor, creditor, shared, and SLEV, meaning charges
        /// follow the service level.
        /// </summary>
        public static string BorneByDebtor
        {
            get
            {
                return "DEBT";
            }
        }

        public static string BorneByCreditor
        {
            get
            {
                return "CRED";
            }
        }

        public static string Shared
        {
            get
            {
                return "SHAR";
            }
        }

        public static string Slev
        {
            get
            {
                return "SLEV";
            }
        }
    }

    /// <summary>
    /// ISO 4217 currency codes.
    /// </summary>
    public static class CurrencyCodes
    {
        public static string SwissFranc
        {
            get
            {
                return "CHF";
            }
        }

        public static string Euro
        {
            get
            {
                return "EUR";
            }
        }
    }

    /// <summary>
    /// Values are uppercase and string equality is case-sensitive, so compare against these
    /// properties rather than retyped variants.
    /// </summary>
    public static class LocalInstruments
    {
        public static string Ch01
        {
            get
            {
                return "CH01";
            }
        }

        public static string Ch02
        {
            get
            {
                return "CH02";
            }
        }

        public static string Ch03
        {
            get
            {
                return "CH03";
            }
        }

        public static string Cpp
        {
            get
            {
                return "CPP";
            }
        }
    }

    /// <summary>
    /// ISO 20022 payment method codes: TRF for credit transfer, CHK for cheque, TRA for transfer
    /// advice.
    /// </summary>
    public static class PaymentMethods
    {
        public static string Tra
        {
            get
            {
                return "TRA";
            }
        }

        public static string Trf
        {
            get
            {
                return "TRF";
            }
        }

        public static string Chk
        {
            get
            {
                return "CHK";
            }
        }
    }

    /// <summary>
    /// ISO 20022 service level codes: PRPT for priority, SDVA for same-day value, URGP for urgent.
    /// </summary>
    public static class ServiceLevels
    {
        public static string Sepa
        {
            get
            {
                return "SEPA";
            }
        }

        public static string Priority
        {
            get
            {
                return "PRPT";
            }
        }

        public static string SameDay
        {
            get
            {
                return "SDVA";
            }
        }

        public static string Urgent
        {
            get
            {
                return "URGP";
            }
        }
    }
}
