/*
 * An amount in any currency except euro or Swiss franc. Those two are rejected after the base
 * constructor has run its null checks.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System;
    using Quanotra.Pain.Generator.Tools;

    public sealed class ForeignAmount : Amount
    {
        public ForeignAmount(AmountValue value, CurrencyCode currency)
                : base(value, currency)
        {
            CheckAreNotEqual(currency, CurrencyCode.Euro);
            CheckAreNotEqual(currency, CurrencyCode.SwissFranc);
        }

        private static void CheckAreNotEqual(CurrencyCode a, CurrencyCode b)
        {
            // Currencies are compared by their code string, not by reference, so an equal code
            // created elsewhere is still rejected.
            if (a.Value == b.Value)
            {
                throw new System.ArgumentException("The currency cannot be '" + b.Value + "'.");
            }
        }
    }
}
