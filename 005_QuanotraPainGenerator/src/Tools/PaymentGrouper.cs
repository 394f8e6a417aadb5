namespace Quanotra.Pain.Generator.Tools
{
    using System.Collections.Generic;
    using Quanotra.Pain.Generator.CreditTransfer;

    /// <summary>
    /// Two payments are equal when they write the same payment information block (PmtInf without
    /// its transactions), so they can share one.
    /// </summary>
    public sealed class PaymentGrouper : IEqualityComparer<Payment>
    {
        public static readonly PaymentGrouper Instance = new PaymentGrouper();

        public bool Equals(Payment x, Payment y)
        {
            return PaymentGrouper.GetKey(x) == PaymentGrouper.GetKey(y);
        }

        public int GetHashCode(Payment payment)
        {
            return PaymentGrouper.GetKey(payment).GetHashCode();
        }

        private static string GetKey(Payment payment)
        {
            return payment.BuildXmlForBLevel(PaymentGrouper.blockId, false, payment.PaymentPurpose != null).ToString();
        }

        private static readonly SwiftString1To35 blockId = new SwiftString1To35("X");
    }
}
