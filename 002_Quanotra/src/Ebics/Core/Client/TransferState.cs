/*
 * Counts the segments of a transfer: Next advances the number and sets the last-segment flag when
 * the number reaches SegmentCount.
 */
using System;

namespace Quanotra.Ebics.Core.Client
{
    public sealed class TransferState
    {
        public TransferState(int segmentCount)
        {
            SegmentCount = segmentCount;
        }

        public TransferState(int segmentCount, int segmentNumber)
        {
            SegmentCount = segmentCount;
            SegmentNumber = segmentNumber;
        }

        /// <summary>
        /// Starting from number 0 with a count of 2, Next returns 1, then returns 2 and sets the
        /// flag; a third call throws InvalidOperationException.
        /// </summary>
        public int Next()
        {
            if (IsLastSegment) throw new InvalidOperationException();
            SegmentNumber++;
            if (SegmentNumber == SegmentCount) isLastSegment = true;
            return SegmentNumber;
        }

        public bool HasNext()
        {
            return SegmentNumber < SegmentCount;
        }

        public bool IsLastSegment { get { return this.isLastSegment; } }
        public int SegmentNumber { get; set; }
        public int SegmentCount { get; }

        private bool isLastSegment;
    }
}
