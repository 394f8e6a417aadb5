/*
 * Amount checked once at construction and immutable afterwards.
 */
namespace Quanotra.Pain.Generator.Tools
{
    using System;

    /// <summary>
    /// Positive amount with at most two decimals.
    /// </summary>
    public sealed class AmountValue
    {
        public AmountValue(decimal value)
        {
            // Rejects zero, negative values and more than two decimals. For example, 10.5 passes,
            // while 10.505 rounds to a different value and throws ArgumentException.
            if (value <= 0 || decimal.Round(value, 2) != value)
            {
                throw new ArgumentException(string.Format("Invalid amount {0}.", value));
            }
            this.value = value;
        }

        public decimal Value
        {
            get
            {
                return this.value;
            }
        }

        private readonly decimal value;
    }
}
