/*
 * Immutable layout of a payment-slip reference. It holds a prefix, a reference size, and start and
 * end positions for the bill part, plus client positions and a recall position that may be null.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class BvrReferenceFormat : IBvrReferenceFormat
    {
        /// <summary>
        /// Values are stored without checks. Nothing ensures that a start is at most its end, that
        /// positions fit within referenceNumberSize, or that both client positions are given
        /// together.
        /// </summary>
        public BvrReferenceFormat(
            string prefix,
            int referenceNumberSize,
            bool isCustom,
            int billPositionStart,
            int billPositionEnd,
            int? clientPositionStart,
            int? clientPositionEnd,
            int? recallPosition)
        {
            this.Prefix = prefix;
            this.ReferenceNumberSize = referenceNumberSize;
            this.IsCustom = isCustom;
            this.BillPositionStart = billPositionStart;
            this.BillPositionEnd = billPositionEnd;
            this.ClientPositionStart = clientPositionStart;
            this.ClientPositionEnd = clientPositionEnd;            
            this.RecallPosition = recallPosition;
        }

        public string Prefix { get; }
        public int ReferenceNumberSize { get; }
        public bool IsCustom { get; }
        public int BillPositionStart { get; }
        public int BillPositionEnd { get; }
        public int? ClientPositionStart { get; }
        public int? ClientPositionEnd { get; }        
        public int? RecallPosition { get; }
    }
}
